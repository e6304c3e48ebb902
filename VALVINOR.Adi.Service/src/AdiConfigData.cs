/*
 * Reads one on/off switch, DataTransferActive in the General section, from an INI file when
 * constructed and on each ReloadData call. A missing file or any failure while reading leaves the
 * switch false.
 */
using IniParser;
using System;
using System.IO;

namespace VALVINOR.Adi.Service
{
    public class AdiConfigData
    {
        private readonly FileIniDataParser iniFileParser = new FileIniDataParser();
        private static string configFilePath = null;

        public static string ConfigFilePath => string.IsNullOrEmpty(configFilePath) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VALVINOR", "ADI" , "ADI.ini") : configFilePath;
        public bool DataTransferActive { get; private set; }

        public AdiConfigData()
        {
            ReloadData();
        }

        /// <summary>
        /// Reload service config data from the INI file
        /// </summary>
        public void ReloadData()
        {
            try
            {
                if (!File.Exists(ConfigFilePath))
                {
                    DataTransferActive = false;
                    return;
                }
                var data = iniFileParser.ReadFile(ConfigFilePath);
                var dataTransferActiveValue = data["General"]["DataTransferActive"];
                // Any non-empty value other than the exact text "0" counts as on, so "1", "yes" or
                // even "false" give true, while an empty value or "0" gives false.
                DataTransferActive = !string.IsNullOrEmpty(dataTransferActiveValue) && (dataTransferActiveValue != "0");
            }
            catch (Exception)
            {
                DataTransferActive = false;
            }
        }
    }
}
