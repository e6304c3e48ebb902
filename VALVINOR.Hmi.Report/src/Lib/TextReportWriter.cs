/*
 * Writes an HMI report as a plain text file encoded with Encoding.Unicode. Create opens the file
 * and writes a header block. Callers then add groups, category headings, subcategory headings and
 * items, each item appearing as "name: value" on one line, and CloseReportFile writes a status
 * line and closes the stream. WriteItemResult appends unit suffixes and sets the inherited alarm
 * and error flags, which CloseReportFile reads to choose that last line. Two flags decide whether
 * a blank line goes before the next heading, and AddNewGroup resets them. Create must run first,
 * because every other method writes through the stream it opens.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using VALVINOR.Adi.Interop;

namespace VALVINOR.Hmi.Report.Lib
{
    internal class TextReportWriter
	    :
		    ReportWriter
    {
        /// <summary>
        /// Null until Create runs. AutoFlush is on, so each write goes to the file immediately
        /// rather than waiting for Close.
        /// </summary>
        private StreamWriter textWriter;
        /// <summary>
        /// These flags stay false until the first heading after a group starts. While a flag is
        /// false, the next heading follows the group title directly; once it is true, each further
        /// heading gets a blank line before it.
        /// </summary>
        private bool firstCategoryWritten;
        private bool firstSubcategoryWritten;


        public TextReportWriter(string fileName) : base(fileName)
        {
        }

        public override void Create()
        {
            // The false argument overwrites an existing file instead of appending to it.
            textWriter = new StreamWriter(fileName, false, Encoding.Unicode) {AutoFlush = true};
            textWriter.WriteLine("*** HMI Report ***");
            textWriter.WriteLine();

            // The version comes from the file version resource of the assembly that called Create,
            // not from this library's own assembly.
            FileVersionInfo assemblyInfo = FileVersionInfo.GetVersionInfo(Assembly.GetCallingAssembly().Location);
            textWriter.WriteLine("Version: " + assemblyInfo.ProductName + " V" + assemblyInfo.FileVersion);

            // This text is printed as the device type when the native library cannot be found.
            // Only DllNotFoundException is caught, so any other failure from the call propagates
            // out of Create.
            String deviceType = "Not supported";
            try
            {
                NativeMethods.AdiGetHardwareValue(HardwareValue.AdiHwValBrDeviceType, out deviceType);
            }
            catch (DllNotFoundException)
            {
            }
            textWriter.WriteLine("Device type: " + deviceType);
            textWriter.WriteLine("Computer: " + Environment.MachineName);
            textWriter.WriteLine("Author: " + Environment.UserName);
            textWriter.WriteLine("Date: " + DateTime.Now.ToString("yyyy-MM-dd"));
            textWriter.WriteLine("Time: " + DateTime.Now.ToString("HH:mm:ss"));

            textWriter.WriteLine();
        }

        public override void CloseReportFile()
        {
            // An abort takes precedence over both flags. Otherwise the two flags select one of
            // four lines; for example, alarms true and errors false writes the alarm line.
            if (aborted)
            {
                textWriter.WriteLine("*** Report aborted by the user ***");
            }
            else if (alarms == false && errors == false)
            {
                textWriter.WriteLine("*** Report end ***");
            }
            else if (alarms && errors == false)
            {
                textWriter.WriteLine("*** Report contains alarms ***");
            }
            else if (alarms == false && errors)
            {
                textWriter.WriteLine("*** Report contains errors ***");
            }
            else if (alarms && errors)
            {
                textWriter.WriteLine("*** Report contains alarms and errors ***");
            }

            textWriter.Close();
        }

        public override void AddNewCategory(string categoryName, string subCategoryName = null)
        {
            if (!firstCategoryWritten)
            {
                firstCategoryWritten = true;
            }
            else
            {
                textWriter.WriteLine();
            }
            textWriter.WriteLine(categoryName);
            // The underline matches the heading length, so "Memory" is followed by "------".
            textWriter.WriteLine(new string('-', categoryName.Length));
        }

        public override void AddNewCategoryWithManualSubCats(string categoryName)
        {
            AddNewCategory(categoryName);
        }

        public override void AddNewSubCategory(string subCategoryName)
        {
            if (!firstSubcategoryWritten)
            {
                firstSubcategoryWritten = true;
            }
            else
            {
                textWriter.WriteLine();
            }
            textWriter.WriteLine(subCategoryName + ":");
        }

        public override void AddNewGroup(string groupName, string groupDescription, string category = null, string subCategory = null)
        {
            textWriter.WriteLine("--- " + groupName + " ---");
            textWriter.WriteLine();

            // A group starts with both separator flags cleared. A heading passed in here counts as
            // the first one, so only later headings in the group get a blank line before them.
            firstCategoryWritten = false;
            if (category != null)
            {
                textWriter.WriteLine(category);
                textWriter.WriteLine(new string('-', category.Length));
                firstCategoryWritten = true;
            }

            firstSubcategoryWritten = false;
            if (subCategory != null)
            {
                textWriter.WriteLine(subCategory + ":");
                firstSubcategoryWritten = true;
            }
        }

        public override void AddNewGroupWithManualSubCats(string groupName, string groupDescription, string category = null)
        {
            AddNewGroup(groupName, groupDescription, category);
        }

        public override void CloseItem()
        {
            // This ends the line that OpenNewItem began and WriteItemResult continued.
            textWriter.Write(Environment.NewLine);
        }

        public override void CloseGroup()
        {
            textWriter.WriteLine();
        }

        public override void OpenNewItem(string name, string description = null)
        {
            // The description is ignored. The name and separator are left on the open line so that
            // WriteItemResult can append the value.
            textWriter.Write(name + ": ");
        }

        public override void WriteItemResult(string value, ErrorValue errorValue, ItemFormat format)
        {
            // Formats without a case here, such as plain strings, keep the value unchanged.
            switch (format)
            {
                case ItemFormat.Hex: value += "h"; break;
                // Raw data starts on its own line below the item name.
                case ItemFormat.RawData: value = Environment.NewLine + value; break;
                case ItemFormat.Mhz: value += " MHz"; break;
                case ItemFormat.DegreeCentigrade:
                    // The value is parsed with the current culture, and text that is not a number
                    // throws FormatException. For example, "40" gives 40 * 9 / 5 + 32 = 104, which
                    // is written as "40°C / 104.00°F".
                    float valueAsFloat = Convert.ToSingle(value);
                    value += $"°C / {(valueAsFloat * 9 / 5 + 32):F2}°F";
                    break;
                case ItemFormat.GigaByte: value += " GB"; break;
                case ItemFormat.MegaByte: value += " MB"; break;
                case ItemFormat.KiloByte: value += " kB"; break;
                case ItemFormat.Percent: value += "%"; break;
                case ItemFormat.Bytes: value += " byte";  break;
                case ItemFormat.Rpm: value += " rpm"; break;
                case ItemFormat.Volt: value += " V"; break;
			    case ItemFormat.Ampere: value += " A"; break;
                case ItemFormat.Minutes: value += " min"; break;
                case ItemFormat.Seconds: value += " sec"; break;
                case ItemFormat.Milliseconds: value += " ms"; break;
                case ItemFormat.Watt: value += " W"; break;
                case ItemFormat.Decibel: value += " dB"; break;
            }

            // An alarm or a failure appends a marker and sets the matching inherited flag that
            // CloseReportFile checks. Any other error value leaves the text unchanged.
            if (errorValue == ErrorValue.SensorAlarm)
            {
                value += " (Alarm!)";
                alarms = true;
            }
            else if (errorValue == ErrorValue.Failed)
            {
                value += " (Error!)";
                errors = true;
            }

            textWriter.Write(value);
        }
    }
}
