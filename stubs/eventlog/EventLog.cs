// Stand-in for the Windows event log, a host that Mono does not replace for the service (002):
// Mono's System.Diagnostics.EventLog refuses instance ids above 65535, and the service writes
// Windows message ids such as 0xC0010005. Compiled into VALVINOR.Adi.Service alone when not on
// Windows; being internal there, it takes the place of System's EventLog in that assembly only.
// It holds the members that BrAdiSvcEventLog calls and no others. Each entry becomes one line,
// tab-separated: time, log, source, entry type, the whole instance id in hex and the insert
// strings. Lines are appended to the file named by the environment variable EVENTLOG_STANDIN, or
// go to standard error when it is not set.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace System.Diagnostics
{
    internal class EventLog : IDisposable
    {
        // The sources created in this process.
        private static readonly HashSet<string> sources = new HashSet<string>();
        // Both monitoring loops of the service write, so one write at a time.
        private static readonly object writeLock = new object();

        public string Source { get; set; }

        public string Log { get; set; }

        public static bool SourceExists(string source)
        {
            lock (sources)
            {
                return sources.Contains(source);
            }
        }

        public static void CreateEventSource(string source, string logName)
        {
            lock (sources)
            {
                sources.Add(source);
            }
        }

        public void WriteEntry(string message, EventLogEntryType type)
        {
            Write(type, 0, message);
        }

        public void WriteEvent(EventInstance instance, byte[] data, params object[] values)
        {
            Write(instance.EntryType, instance.InstanceId, values);
        }

        private void Write(EventLogEntryType type, long instanceId, params object[] values)
        {
            var fields = new object[] { DateTime.Now.ToString("s", CultureInfo.InvariantCulture), Log, Source, type,
                "0x" + instanceId.ToString("X8", CultureInfo.InvariantCulture) };
            var line = string.Join("\t", fields.Concat(values));
            var file = Environment.GetEnvironmentVariable("EVENTLOG_STANDIN");
            lock (writeLock)
            {
                if (string.IsNullOrEmpty(file))
                {
                    Console.Error.WriteLine(line);
                }
                else
                {
                    File.AppendAllText(file, line + Environment.NewLine);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
