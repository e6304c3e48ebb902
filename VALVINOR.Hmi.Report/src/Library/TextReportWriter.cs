/*
 * Writes the report as a UTF-16 text file, turning the report groups' group, category, subcategory
 * and item calls into headings and "name: value" lines. Create must run first: it opens the file,
 * overwriting any existing one, and writes a header with the product version, device type,
 * computer name and local date and time. Two flags track whether a blank separator line is needed
 * before the next category or subcategory. Item results set the inherited alarms and errors flags,
 * which CloseReportFile turns into the closing line before it closes the file.
 */
using VALVINOR.Adi.Interop;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace VALVINOR.Hmi.Report.Library
{
  /// <summary> 
  /// TextReportWriter class.
  /// </summary>
  //---------------------------------------------------------------------------
  class TextReportWriter : ReportWriter
  {
    #region Variables
    private bool isDisposed;
    private StreamWriter textWriter;
    /// <summary>
    /// Set once a category heading exists in the current group, so the next category heading is
    /// preceded by a blank line.
    /// </summary>
    private bool firstCategoryWritten;
    private bool firstSubcategoryWritten;
    #endregion

    #region Constructor

    /// <summary>
    /// Creates a new instance of the TextReportWriter class.
    /// </summary>
    //-------------------------------------------------------------------------
    public TextReportWriter(string fileName) : base(fileName)
    {
    }
    #endregion Constructor

    #region Methods

    /// <summary>
    /// Create new text report file.
    /// </summary>
    //-------------------------------------------------------------------------
    public override void Create()
    {
      // AutoFlush pushes every write straight to the file, so the content written so far is kept
      // even if the report is never closed.
      textWriter = new StreamWriter(fileName, false, Encoding.Unicode)
      {
        AutoFlush = true
      };

      textWriter.WriteLine("*** HMI Report ***");
      textWriter.WriteLine();

      // The version comes from the file version info of the assembly whose method called Create.
      FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetCallingAssembly().Location);
      textWriter.WriteLine("Version: " + versionInfo.ProductName + " V" + versionInfo.FileVersion);

      // This text remains only when the native library is missing. A failed read replaces it with
      // "Unknown", and a successful read replaces it with the returned device type string.
      string deviceType = "Not supported";

      try
      {
        if (!NativeMethods.AdiGetHardwareValue(HardwareValue.DeviceType, out deviceType))
        {
          deviceType = "Unknown";
        }
      }
      catch (DllNotFoundException)
      { }

      textWriter.WriteLine("Device type: " + deviceType);
      textWriter.WriteLine("Computer: " + Environment.MachineName);
      textWriter.WriteLine("Date: " + DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
      textWriter.WriteLine("Time: " + DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
      textWriter.WriteLine();
    }

    /// <summary>
    /// Closes report file.
    /// </summary>
    //-------------------------------------------------------------------------
    public override void CloseReportFile()
    {
      // Aborted takes precedence over the alarm and error state. Otherwise the two flags select
      // one of four closing lines.
      if (aborted)
      {
        textWriter.WriteLine("*** Report aborted by the user ***");
      }
      else if (!alarms && !errors)
      {
        textWriter.WriteLine("*** Report end ***");
      }
      else if (alarms && !errors)
      {
        textWriter.WriteLine("*** Report contains alarms ***");
      }
      else if (!alarms && errors)
      {
        textWriter.WriteLine("*** Report contains errors ***");
      }
      else if (alarms && errors)
      {
        textWriter.WriteLine("*** Report contains alarms and errors ***");
      }

      // Closing here means later writes would fail, so this call ends the report.
      textWriter.Close();
    }

    /// <summary>
    /// Adds a new category to write into.
    /// </summary>
    //-------------------------------------------------------------------------
    public override void AddNewCategory(string categoryName, string subCategoryName = null)
    {
      // Each category after the first in a group is preceded by a blank line. AddNewGroup clears
      // this flag, or sets it when it writes a category itself.
      if (!firstCategoryWritten)
      {
        firstCategoryWritten = true;
      }
      else
      {
        textWriter.WriteLine();
      }

      textWriter.WriteLine(categoryName);
      // The underline has one dash per character of the name: "Status" gets six dashes.
      textWriter.WriteLine(new string('-', categoryName.Length));

      // Subcategory spacing restarts with each category. A subcategory given here counts as the
      // first one, so the next AddNewSubCategory call adds a blank line before its heading.
      firstSubcategoryWritten = false;

      if (subCategoryName != null)
      {
        textWriter.WriteLine(subCategoryName + ":");
        firstSubcategoryWritten = true;
      }
    }

    /// <summary>
    /// Adds a new category to write into.
    /// </summary>
    //-------------------------------------------------------------------------
    public override void AddNewCategoryWithManualSubCats(string categoryName)
    {
      AddNewCategory(categoryName, null);
    }

    /// <summary>
    /// Adds a new subcategory to write into.
    /// </summary>
    //-------------------------------------------------------------------------
    public override void AddNewSubCategory(string subCategoryName)
    {
      // No blank line before the first subcategory of a category; every later one is separated by
      // a blank line.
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

    /// <summary>
    /// Adds new group to write into.
    /// </summary>
    //-------------------------------------------------------------------------
    public override void AddNewGroup(string groupName, string groupDescription, string category = null, string subCategory = null)
    {
      textWriter.WriteLine("--- " + groupName + " ---");
      textWriter.WriteLine();

      // A new group restarts both spacing flags. A category or subcategory passed in here counts
      // as the first one, exactly as in AddNewCategory.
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

    /// <summary>
    /// Adds new group to write into.
    /// </summary>
    //-------------------------------------------------------------------------
    public override void AddNewGroupWithManualSubCats(string groupName, string groupDescription, string category = null)
    {
      AddNewGroup(groupName, groupDescription, category, null);
    }

    /// <summary>
    /// Closes current item.
    /// </summary>
    //-------------------------------------------------------------------------
    public override void CloseItem()
    {
      // Ends the line begun by OpenNewItem and continued by WriteItemResult.
      textWriter.Write(Environment.NewLine);
    }

    /// <summary>
    /// Closes current group.
    /// </summary>
    //-------------------------------------------------------------------------
    public override void CloseGroup()
    {
      textWriter.WriteLine();
    }

    /// <summary>
    /// Opens a new item.
    /// </summary>
    //-------------------------------------------------------------------------
    public override void OpenNewItem(string name, string description = null)
    {
      // The description is not written in the text form. The line stays open until WriteItemResult
      // and CloseItem complete it.
      textWriter.Write(name + ": ");
    }

    /// <summary>
    /// Writes result of item.
    /// </summary>
    //-------------------------------------------------------------------------
    public override void WriteItemResult(string value, ErrorValue errorValue, ItemFormat format)
    {
      switch (format)
      {
        case ItemFormat.Hex:
          value += "h";
          break;
        case ItemFormat.RawData:
          value = Environment.NewLine + value;
          break;
        case ItemFormat.Mhz:
          value += " MHz";
          break;
        case ItemFormat.DegreeCentigrade:
          // The Celsius text is parsed back with the current culture, the same culture the groups
          // use to format it, and the Fahrenheit value is then appended: "25.50" gives "25.50°C /
          // 77.90°F". A non-numeric value makes Convert throw a FormatException.
          float tempInCelsius = Convert.ToSingle(value, CultureInfo.CurrentCulture);
          value += string.Format("°C / {0:F2}°F", (tempInCelsius * 9 / 5 + 32));
          break;
        case ItemFormat.GigaByte:
          value += " GB";
          break;
        case ItemFormat.MegaByte:
          value += " MB";
          break;
        case ItemFormat.KiloByte:
          value += " kB";
          break;
        case ItemFormat.Percent:
          value += "%";
          break;
        case ItemFormat.Bytes:
          value += " byte";
          break;
        case ItemFormat.Rpm:
          value += " rpm";
          break;
        case ItemFormat.Volt:
          value += " V";
          break;
        case ItemFormat.Ampere:
          value += " A";
          break;
        case ItemFormat.Minutes:
          value += " min";
          break;
        case ItemFormat.Seconds:
          value += " sec";
          break;
        case ItemFormat.Milliseconds:
          value += " ms";
          break;
        case ItemFormat.Watt:
          value += " W";
          break;
        case ItemFormat.Decibel:
          value += " dB";
          break;
        case ItemFormat.Unknown:
          break;
        case ItemFormat.String:
          break;
        case ItemFormat.Decimal:
          break;
        case ItemFormat.Binary:
          break;
      }

      // Markers follow any unit suffix, as in "12.345 V (Alarm!)", and set the inherited flags
      // that CloseReportFile reads.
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

    /// <summary>
    /// Disposes the text writer.
    /// </summary>
    //-------------------------------------------------------------------------
    protected override void Dispose(bool disposing)
    {
      // Repeated calls return here. The writer is disposed only on the disposing path, and the
      // null check covers the case where Create never ran.
      if (isDisposed)
      {
        return;
      }

      if (disposing)
      {
        if (textWriter != null)
        {
          textWriter.Dispose();
        }
      }

      isDisposed = true;
    }

    #endregion Methods
  }
}
