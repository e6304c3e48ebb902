/*
 * Holds UPS shutdown settings that are saved as XML in a fixed file under the machine-wide
 * application data folder. XmlSerializer calls the parameterless constructor before filling
 * elements, so the property initializers act as fallbacks for elements missing from the file.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace VALVINOR.Hmi.Report.Lib
{
    [Serializable()]
    public class SettingsData
    {
        #region Variables.
        private const bool showShutdownNotificationDefault = false;

        private const bool onBatteryShutdownEnableDefault = false;
        private const int onBatteryShutdownDelayDefault = 5;
        private const bool onBatteryShutdownDelaySecondsDefault = false;

        private const bool turnOffUpsEnableDefault = false;
        private const short turnOffUpsDelayDefault = 180;
        #endregion
        #region Properties.
        [XmlIgnore()]
        public static string SettingsFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"VALVINOR\ADI", @"BrAdiUpsSettings.xml");

        public bool ShowShutdownNotification { get; set; }

        public bool OnBatteryShutdownEnable { get; set; }
        /// <summary>
        /// A saved file without this element loads as 5. The bool properties need no initializer
        /// because their default constants equal false.
        /// </summary>
        public int OnBatteryShutdownDelay { get; set; } = onBatteryShutdownDelayDefault;
        public bool OnBatteryShutdownDelaySeconds { get; set; }

        public bool TurnOffUpsEnable { get; set; }
        public short TurnOffUpsDelay { get; set; } = turnOffUpsDelayDefault;
        #endregion
    }
}
