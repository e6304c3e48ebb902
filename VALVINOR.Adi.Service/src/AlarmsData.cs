/*
 * Holds five alarm flags as an XML-serializable record, and all of them default to false.
 * AlarmsFilePath gives BrAdiSvcAlarms.xml under VALVINOR\ADI in the common application data folder
 * whenever alarmsFilePath is null or empty.
 */
using System;
using System.ServiceProcess;

namespace VALVINOR.Adi.Service
{
    /// <summary>
    /// Saves the alarm state in shared memory
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("AlarmsData")]
    public class AlarmsData
    {
        private static string alarmsFilePath;
        /// <summary>
        /// Data file location
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static string AlarmsFilePath => string.IsNullOrEmpty(alarmsFilePath) ? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VALVINOR", "ADI", "BrAdiSvcAlarms.xml") : alarmsFilePath;

        public bool TemperatureAlarm { get; set; }
        public bool PanelTemperatureAlarm { get; set; }
        public bool FanAlarm { get; set; }
        public bool VoltageAlarm { get; set; }
        public bool SmartAlarm { get; set; }
    }
}
