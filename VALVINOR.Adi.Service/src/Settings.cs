/*
 * Exposes the service's monitoring settings as read-only values from one process-wide instance.
 * The settings XML is loaded once at construction. Two file watchers then reload it, and the
 * separate ADI configuration, whenever the watched file is changed, created, deleted or renamed. A
 * property read after an edit therefore returns the new value without a restart. Dispose stops
 * both watchers.
 */
using System;
using System.IO;

namespace VALVINOR.Adi.Service
{
    public sealed class Settings : IDisposable
    {
        private static readonly Lazy<Settings> lazy = new Lazy<Settings>(() => new Settings());

        public static Settings Instance
        {
            get
            {
                return lazy.Value;
            }
        }

        private readonly AdiConfigData adiConfigData = new AdiConfigData();
        private readonly FileSystemWatcher fsWatcher = new FileSystemWatcher();
        private readonly FileSystemWatcher fsWatcherAdiConfig = new FileSystemWatcher();
        /// <summary>
        /// Not readonly because each reload replaces the whole object. A single property read sees
        /// either the old or the new values, but consecutive reads can fall on either side of a
        /// reload.
        /// </summary>
        private SettingsData data;
        private readonly ClassToXmlSerializer serializer;
        private bool disposed;

        private Settings()
        {
            // Each watcher observes one file: the directory of the path becomes Path and the file
            // name becomes Filter.
            fsWatcher.Path = Path.GetDirectoryName(SettingsData.SettingsFilePath);
            fsWatcher.Filter = Path.GetFileName(SettingsData.SettingsFilePath);
            fsWatcher.Changed += new FileSystemEventHandler(this.FsWatcher_Changed);
            fsWatcher.Created += new FileSystemEventHandler(this.FsWatcher_Changed);
            fsWatcher.Deleted += new FileSystemEventHandler(this.FsWatcher_Changed);
            fsWatcher.Renamed += new RenamedEventHandler(this.FsWatcher_Changed);
            // Raising events is switched on only after all four handlers are attached.
            fsWatcher.EnableRaisingEvents = true;
            fsWatcherAdiConfig.Path = Path.GetDirectoryName(AdiConfigData.ConfigFilePath);
            fsWatcherAdiConfig.Filter = Path.GetFileName(AdiConfigData.ConfigFilePath);
            fsWatcherAdiConfig.Changed += new FileSystemEventHandler(this.FsWatcherAdiConfig_Changed);
            fsWatcherAdiConfig.Created += new FileSystemEventHandler(this.FsWatcherAdiConfig_Changed);
            fsWatcherAdiConfig.Deleted += new FileSystemEventHandler(this.FsWatcherAdiConfig_Changed);
            fsWatcherAdiConfig.Renamed += new RenamedEventHandler(this.FsWatcherAdiConfig_Changed);
            fsWatcherAdiConfig.EnableRaisingEvents = true;
            this.serializer = new ClassToXmlSerializer(SettingsData.SettingsFilePath, typeof(SettingsData), null);
            this.serializer.DeserializeFromXml(out this.data);
        }

        /// <summary>
        /// Handles all four watcher events, so a rename or delete triggers the same reload as an
        /// edit.
        /// </summary>
        private void FsWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            this.serializer.DeserializeFromXml(out this.data);
        }

        private void FsWatcherAdiConfig_Changed(object sender, FileSystemEventArgs e)
        {
            this.adiConfigData.ReloadData();
        }

        /// <summary>
        /// Comes from the ADI configuration file rather than the settings XML, and is refreshed by
        /// the second watcher.
        /// </summary>
        public bool DataTransferActive
        {
            get { return adiConfigData.DataTransferActive; }
        }

        public bool MonitorEnable
        {
            get { return data.MonitorEnable; }
        }

        public bool MonitorPcTemperatures
        {
            get { return data.MonitorPcTemperatures; }
        }


        public bool MonitorPanelTemperatures
        {
            get { return data.MonitorPanelTemperatures; }
        }

        public bool MonitorPcFans
        {
            get { return data.MonitorPcFans; }
        }

        public bool MonitorPcVoltages
        {
            get { return data.MonitorPcVoltages; }
        }

        public bool MonitorDisks
        {
            get { return data.MonitorDisks; }
        }

        /// <summary>
        /// Returned exactly as stored in the settings file, with no range check applied here.
        /// </summary>
        public UInt32 CycleTime
        {
            get { return data.CycleTime; } 
        }

        public UInt32 PanelCycleTime
        {
            get { return data.PanelCycleTime; }
        }

        public UInt32 SmartCycleTime
        {
            get { return data.SmartCycleTime; }
        }

        /// <summary>
        /// Private because the class is sealed. After the first call the watchers are disposed and
        /// later calls return at once, but the last loaded values stay readable.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }
            
            if (disposing)
            {
                // Dispose managed resources
                this.fsWatcher?.Dispose();
                this.fsWatcherAdiConfig?.Dispose(); 
            }

            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
