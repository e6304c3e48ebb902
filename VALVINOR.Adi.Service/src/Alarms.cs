/*
 * Keeps five persistent alarm flags in one process-wide instance, backed by an XML file. The
 * instance is built on first access to Instance and loads its flags from
 * AlarmsData.AlarmsFilePath. After that, each setter compares the new value with the stored one
 * and rewrites the whole file only when a flag actually changes, so setting the same value again
 * causes no file I/O.
 */
using System;

namespace VALVINOR.Adi.Service
{
    public sealed class Alarms
    {
        /// <summary>
        /// Lazy defers construction, and so the file read, until Instance is first used. In its
        /// default mode it builds only one instance even if several threads ask at the same time.
        /// </summary>
        private static readonly Lazy<Alarms> lazy = new Lazy<Alarms>(() => new Alarms());

        public static Alarms Instance
        {
            get
            {
                return lazy.Value;
            }
        }

        private readonly AlarmsData data;
        private readonly ClassToXmlSerializer serializer;

        private Alarms()
        {
            this.serializer = new ClassToXmlSerializer(AlarmsData.AlarmsFilePath, typeof(AlarmsData), null);
            // The out parameter fills the readonly field directly, which the language allows only
            // inside the constructor.
            this.serializer.DeserializeFromXml(out this.data);
        }

        public bool TemperatureAlarm
        {
            get { return data.TemperatureAlarm; }
            set
            {
                // Skipping unchanged values keeps the file from being rewritten on every
                // monitoring cycle; the other four setters follow the same pattern.
                if (value != data.TemperatureAlarm)
                {
                    data.TemperatureAlarm = value;
                    WriteDataToFile();
                }
            }
        }

        public bool PanelTemperatureAlarm
        {
            get { return data.PanelTemperatureAlarm; }
            set
            {
                if (value != data.PanelTemperatureAlarm)
                {
                    data.PanelTemperatureAlarm = value;
                    WriteDataToFile();
                }
            }
        }

        public bool FanAlarm
        {
            get { return data.FanAlarm; }
            set
            {
                if (value != data.FanAlarm)
                {
                    data.FanAlarm = value;
                    WriteDataToFile();
                }
            }
        }

        public bool SmartAlarm
        {
            get { return data.SmartAlarm; }
            set
            {
                if (value != data.SmartAlarm)
                {
                    data.SmartAlarm = value;
                    WriteDataToFile();
                }
            }
        }

        public bool VoltageAlarm
        {
            get { return data.VoltageAlarm; }
            set
            {
                if (value != data.VoltageAlarm)
                {
                    data.VoltageAlarm = value;
                    WriteDataToFile();
                }
            }
        }

        private void WriteDataToFile()
        {
            // Serializes all five flags together, so changing one flag also writes the current
            // values of the other four.
            this.serializer.SerializeToXml(this.data);
        }
    }
}
