/*
 * Polls the system's SCSI and IDE disk drives for SMART health and turns the findings into
 * per-drive alarm objects that survive between polls. CheckSmartValues asks WMI for the drives and
 * tries the NVMe path first. Otherwise it uses Smart for the predict-failure flag and the
 * per-attribute thresholds. It creates an alarm object the first time it sees a drive or attribute
 * and updates that object on later polls. Each alarm object writes an event-log entry only when
 * its state flips. WriteAlarms folds every tracked alarm into the single SmartAlarm flag of
 * Alarms, so it is meant to run after CheckSmartValues has refreshed the list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using VALVINOR.Adi.Service.Properties;

namespace VALVINOR.Adi.Service
{
    public class DiskMonitor
    {
        /// <summary>
        /// Base for one tracked condition, with subclasses choosing the event-log message. The
        /// AlarmState setter calls WriteEventLog only on a real change, so a steady state produces
        /// no repeated entries.
        /// </summary>
        private abstract class SmartAlarm : IDisposable
        {
            protected readonly BrAdiSvcEventLog eventLog = new BrAdiSvcEventLog();

            private bool disposed;
            /// <summary>
            /// Protected so a subclass can change the state without going through the setter and
            /// its logging.
            /// </summary>
            protected bool alarmState;

            protected abstract void WriteEventLog();

            public bool AlarmState
            {
                get
                {
                    return alarmState;
                }
                set
                {
                    if (value != alarmState)
                    {
                        alarmState = value;
                        WriteEventLog();
                    }
                }
            }
            
            public string Model { get; protected set; }
            public string PnpDeviceId { get; protected set; }
            public string Name { get; protected set; }

            /// <summary>
            /// The disposed flag turns a second call into a no-op; only the event log is released.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (this.disposed)
                {
                    return;
                }

                if (disposing)
                {
                    // Dispose managed resources
                    eventLog?.Dispose();
                }

                this.disposed = true;
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        private class SmartAttributeAlarm : SmartAlarm
        {
            public byte Attribute { get; private set; }

            /// <summary>
            /// Name is set before AlarmState because the log entry uses it. The state field starts
            /// false, so constructing with true logs one alarm entry and constructing with false
            /// logs nothing.
            /// </summary>
            public SmartAttributeAlarm(string model, string pnpDeviceId, byte attribute, bool alarmState)
            {
                Name = string.Format(Properties.Resources.SmartEventLogName, model, attribute);
                this.Model = model;
                this.PnpDeviceId = pnpDeviceId;
                this.Attribute = attribute;
                AlarmState = alarmState;

            }

            protected override void WriteEventLog()
            {
                eventLog.WriteEntry(this.AlarmState ? BrAdiSvcEventLog.EventLogMessage.SmartAlarm : BrAdiSvcEventLog.EventLogMessage.SmartOk, new[] { Name});
            }
        }

        private class SmartPredictFailureAlarm : SmartAlarm
        {
            /// <summary>
            /// Model is set first because the log entry written by the AlarmState setter uses it;
            /// an initial false state writes no entry.
            /// </summary>
            public SmartPredictFailureAlarm(string model, string pnpDeviceId, bool alarmState)
            {
                this.Model = model;
                this.PnpDeviceId = pnpDeviceId;
                AlarmState = alarmState;
            }

            protected override void WriteEventLog()
            {
                eventLog.WriteEntry(this.AlarmState ? BrAdiSvcEventLog.EventLogMessage.SmartPredictFailureAlarm : BrAdiSvcEventLog.EventLogMessage.SmartPredictFailureOk, new[] { Model});
            }
        }

        /// <summary>
        /// Tracks the NVMe critical-warning byte; any nonzero value is an alarm and sets
        /// AlarmState. The event log shows it as 8 binary digits, for example 4 becomes 00000100.
        /// </summary>
        private class SmartNvmeAlarm : SmartAlarm
        {
            private byte errorFlags;
            
            public SmartNvmeAlarm(string model, string pnpDeviceId, byte errorFlags)
            {
                this.Model = model;
                this.PnpDeviceId = pnpDeviceId;
                this.ErrorFlags = errorFlags;
            }

            /// <summary>
            /// Assigns alarmState directly instead of going through AlarmState, so one change
            /// writes only this class's NVMe entry and not a second one from the base setter.
            /// Because errorFlags starts at 0, a constructor value of 0 logs nothing.
            /// </summary>
            public byte ErrorFlags
            {
                get
                {
                    return errorFlags;
                }
                set
                {
                    if (value != errorFlags)
                    {
                        errorFlags = value;
                        alarmState = value > 0;
                        WriteEventLog();
                    }
                }
            }

            protected override void WriteEventLog()
            {
                if (this.ErrorFlags > 0)
                {
                    eventLog.WriteEntry(BrAdiSvcEventLog.EventLogMessage.SmartNvmeAlarm, new[] { Model, Convert.ToString(ErrorFlags, 2).PadLeft(8, '0') });
                }
                else
                {
                    eventLog.WriteEntry(BrAdiSvcEventLog.EventLogMessage.SmartNvmeOk, new[] { Model});
                }
            }
        }
        
        /// <summary>
        /// Lives as long as this monitor, and entries are added but never removed here. A drive
        /// that can no longer be read keeps its last state and still counts in WriteAlarms.
        /// </summary>
        private readonly List<SmartAlarm> alarmList = new List<SmartAlarm>();
        private readonly Settings settings = Settings.Instance;
        private readonly Alarms alarms = Alarms.Instance;

        /// <summary>
        /// Does nothing when disk monitoring is disabled. A failure to read a drive skips only that
        /// drive for this poll, and its existing alarm objects keep their previous state.
        /// </summary>
        public void CheckSmartValues()
        {
            if (settings.MonitorDisks==false)
            {
                return;
            }

            // The query selects by interface type, so drives reported with any other interface
            // type are not checked.
            using (ManagementObjectSearcher mos = new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_DiskDrive WHERE interfaceType='SCSI' OR interfaceType='IDE'")))
            using (ManagementObjectCollection drives = mos.Get())
            {
                foreach (var item in drives.Cast<ManagementObject>())
                using (item)
                {
                    string pnpDeviceId;
                    // The NVMe probe runs on every drive; a probe that throws is treated as not
                    // NVMe.
                    Nvme nvme = new Nvme(Convert.ToString(item["DeviceID"], CultureInfo.CurrentCulture));
                    bool isNvme = false;

                    // Check for NVMe
                    try
                    {
                        isNvme = nvme.IsNvme();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    string deviceId;
                    string model;
                    
                    // If reading any of these WMI properties throws, the drive is skipped before
                    // any alarm object is touched.
                    try
                    {
                        deviceId = Convert.ToString(item["DeviceID"], CultureInfo.CurrentCulture);
                        pnpDeviceId = Convert.ToString(item["PNPDeviceID"], CultureInfo.CurrentCulture);
                        model = Convert.ToString(item["Model"], CultureInfo.CurrentCulture).Trim();
                    }
                    catch (Exception)
                    {
                        continue;
                    }


                    if (isNvme)
                    {
                        Nvme.SmartErrorFlags result;
                        try
                        {
                            // NVMe: get Model from HCI interface
                            try
                            {
                                // The model reported by the NVMe interface takes precedence; the
                                // WMI model is used only when that call throws.
                                model = nvme.GetModelNumber();
                            }
                            catch (Exception)
                            {
                                // Fall-Back: get Model from WMI interface
                                model = Convert.ToString(item["Model"], CultureInfo.CurrentCulture).Trim();
                            }

                            // If the error flags can't be read the drive is skipped, so a stored
                            // NVMe alarm keeps its last flags.
                            result = nvme.GetSmartErrorFlags();
                        }
                        catch (Exception)
                        {
                            continue;
                        }

                        // Alarms are matched by type and by an ordinal PnP device ID comparison. A
                        // new one is added only when none is found, so each drive has at most one
                        // NVMe alarm in the list.
                        SmartNvmeAlarm alarm = alarmList.Find(x => x is SmartNvmeAlarm && (x as SmartNvmeAlarm).PnpDeviceId.Equals(pnpDeviceId, StringComparison.Ordinal)) as SmartNvmeAlarm;
                        if (alarm != null)
                        {
                            alarm.ErrorFlags = result.Raw;
                        }
                        else
                        {
                            alarmList.Add(new SmartNvmeAlarm(model, pnpDeviceId, result.Raw));
                        }
                    }
                    else
                    {
                        // A new Smart is created on each poll, so its cached values never carry
                        // over between polls. The calls below normally share the read triggered by
                        // the first one.
                        Smart smart = new Smart(deviceId, pnpDeviceId);

                        // Error flag
                        bool? result;
                        try
                        {
                            result = smart.GetPredictFailureStatus();
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        
                        // A null status means it could not be determined, and then no
                        // predict-failure alarm is created or updated for this drive.
                        if (result != null)
                        {
                            SmartPredictFailureAlarm alarm = alarmList.Find(x => x is SmartPredictFailureAlarm && (x as SmartPredictFailureAlarm).PnpDeviceId.Equals(pnpDeviceId, StringComparison.Ordinal)) as SmartPredictFailureAlarm;
                            if (alarm != null)
                            {
                                alarm.AlarmState = (bool)result;
                            }
                            else
                            {
                                alarmList.Add(new SmartPredictFailureAlarm(model, pnpDeviceId, (bool)result));
                            }
                        }

                        // IDs
                        List<Smart.SmartAttribute> attributes;
                        try
                        {
                            // GetSmartValues can return null when the values could not be read.
                            // ToList then throws, and the catch skips the attribute part for this
                            // drive.
                            attributes = smart.GetSmartValues().ToList();
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        
                        if (attributes.Count > 0)
                        {
                            foreach (var attribute in attributes)
                            {
                                // Attribute alarms are keyed by drive and SMART attribute ID
                                // together; for example, attribute 5 on two drives gives two
                                // separate objects.
                                SmartAttributeAlarm alarm = alarmList.Find(x => (x is SmartAttributeAlarm) && (x as SmartAttributeAlarm).Attribute == attribute.Id && (x as SmartAttributeAlarm).PnpDeviceId.Equals(pnpDeviceId, StringComparison.Ordinal)) as SmartAttributeAlarm;
                                if (alarm != null)
                                {
                                    // An alarm means the current value fell below its threshold.
                                    // Attributes read without administrator rights always report
                                    // IsOk as true, so they never raise an alarm.
                                    alarm.AlarmState = (attribute.IsOk == false);
                                }
                                else
                                {
                                    alarmList.Add(new SmartAttributeAlarm(model, pnpDeviceId, attribute.Id, (attribute.IsOk == false)));
                                }
                            }
                        }
                    }

                }
            }    
        }

        /// <summary>
        /// Any drive or attribute in alarm, NVMe error flags included, sets the aggregate flag.
        /// </summary>
        public void WriteAlarms()
        {
            if (settings.MonitorDisks == false)
            {
                // Only the aggregate is cleared here; the per-drive objects keep their states and
                // count again once monitoring is re-enabled.
                alarms.SmartAlarm = false;
                return;
            }
            
            // True if at least one tracked alarm is set, and false for an empty list. Alarms
            // rewrites its file only when this result differs from the stored flag.
            alarms.SmartAlarm = alarmList.Any(x =>  x.AlarmState);
        }

        /// <summary>
        /// Clears only the aggregate flag. The next WriteAlarms recomputes it from the per-drive
        /// states, so a fault that persists sets it again.
        /// </summary>
        public void ResetAlarms()
        {
            alarms.SmartAlarm = false;
        }
    }
}
