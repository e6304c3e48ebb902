using System;
using System.Diagnostics;

namespace VALVINOR.Adi.Service
{
    /// <summary>
    /// BrAdiSvcEventLog offers methodes to log events to the EventLog
    /// </summary>
    public class BrAdiSvcEventLog : IDisposable
    {
        /// <summary>
        /// Enum for the severity bits
        /// </summary>
        private enum Severity
        {
            Success = 0,
            Informational = 1,
            Warning = 2,
            Error = 3
        }

        /// <summary>
        /// The event logging identifiers
        /// </summary>
        public enum EventLogMessage : long
        {
            AdiSettingsRestoreOk = 0x40010001,
            AdiSettingsRestoreFailed = 0xC0010002,
            CmosBatteryGood = 0x40010003,
            CmosBatteryBad = 0xC0010004,
            TempAlarm = 0xC0010005,
            TempOk = 0x40010006,
            FanAlarm = 0xC0010007,
            FanOk = 0x40010008,
            SmartAlarm = 0xC0010009,
            SmartOk = 0x4001000A,
            SmartPredictFailureAlarm = 0xC001000B,
            SmartPredictFailureOk = 0x4001000C,
            SmartNvmeAlarm = 0xC001000D,
            SmartNvmeOk = 0x4001000E,
            UpsBatOverCurrent = 0xC001000F,
            UpsBatOk = 0x40010010
        }

        private bool disposed;
        private readonly EventLog eventLog;
        private readonly string eventLogSource = "ADI System Service";
        private readonly string eventLogLog = "Application";

        /// <summary>
        /// Default constructor
        /// </summary>
        public BrAdiSvcEventLog()
        {
            eventLog = new EventLog();
            // Creating a source needs administrative rights; the constructor throws when the
            // source is missing and cannot be created.
            if (!EventLog.SourceExists(eventLogSource))
            {
                EventLog.CreateEventSource(eventLogSource, eventLogLog);
            }
            eventLog.Source = eventLogSource;
            eventLog.Log = eventLogLog;
        }

        /// <summary>
        /// Write an entry into the log using string
        /// </summary>
        /// <param name="message">The message text</param>
        /// <param name="type">The entry type</param>
        public void WriteEntry(string message, EventLogEntryType type)
        {
            eventLog.WriteEntry(message, type);
        }

        /// <summary>
        /// Write an entry into the log using message identifier
        /// </summary>
        /// <param name="message">The message Id</param>
        /// <param name="parameters">The message insert strings</param>
        public void WriteEntry(EventLogMessage message, params string[] parameters)
        {
            EventLogEntryType type = EventLogEntryType.Information;

            // Bits 30 and 31 of the message id hold the severity, for example 0xC0010004 gives 3
            // (Error) and 0x40010003 gives 1 (Informational).
            switch ((Severity)(((long)message >> 30) & 3))
            {
                // The Success severity maps to SuccessAudit, not Information.
                case Severity.Success: type = EventLogEntryType.SuccessAudit; break;
                case Severity.Informational: type = EventLogEntryType.Information; break;
                case Severity.Warning: type = EventLogEntryType.Warning; break;
                case Severity.Error: type = EventLogEntryType.Error; break;
            }

            // The full id including the severity bits is passed as the instance id so that the
            // message file entry matches it; no category is used.
            var entryInstance = new EventInstance((long)message, 0, type);
            eventLog.WriteEvent(entryInstance, null, parameters);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <exclude></exclude>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Dispose managed resources
                eventLog?.Dispose();
            }

            disposed = true;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
