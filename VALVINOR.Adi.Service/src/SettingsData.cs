/*
 * Holds the values stored in the service's XML settings file, together with the values a new
 * instance starts with. The master switch MonitorEnable starts off, while each individual check
 * starts on.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace VALVINOR.Adi.Service
{
    [Serializable]
    [XmlRoot(ElementName = "SettingsData")]
    public class SettingsData
    {
        private static string settingsFilePath;
        
        [XmlIgnore]
        public static string SettingsFilePath
        {
            get
            {
                // The path is built on first use and then cached. The file sits in the
                // VALVINOR\ADI subfolder of the common application data folder.
                if (string.IsNullOrEmpty(SettingsData.settingsFilePath))
                {
                    SettingsData.settingsFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VALVINOR\\ADI", "BrAdiSvcSettings.xml");
                }
                return SettingsData.settingsFilePath;
            }
        }

        public bool MonitorEnable { get; set; }
        public bool MonitorPcTemperatures { get; set; } = true;
        
        public bool MonitorPanelTemperatures { get; set; } = true;
        
        public bool MonitorPcFans { get; set; } = true;
        
        public bool MonitorPcVoltages { get; set; } = true;
        
        public bool MonitorDisks { get; set; } = true;
        
        public UInt32 CycleTime { get; set; } = 1;
        
        public UInt32 PanelCycleTime { get; set; } = 10;
        
        public UInt32 SmartCycleTime { get; set; } = 10;
    }
}
