/*
 * Adds a voltages group to the report with four items read through the native interface: CMOS
 * voltage, CMOS state, input voltage and CPU power. As in the other groups, nothing is written
 * when the device type is unknown or the native library is missing. A failed read whose last error
 * is invalid parameter or invalid function is shown as not available. The CMOS state item accepts
 * only invalid parameter for this. Any other failure is shown as the system message for the error
 * code, and no item in this group carries an error marker.
 */
using VALVINOR.Adi.Interop;
using System.ComponentModel;
using System.Globalization;
using VALVINOR.Hmi.Report.Library.Properties;

namespace VALVINOR.Hmi.Report.Library
{
  /// <summary> 
  /// ReportGroupVoltages class.
  /// </summary>
  //---------------------------------------------------------------------------
  class ReportGroupVoltages : ReportGroup
  {
    #region Variables
    /// <summary>
    /// Last-error codes that the items below report as not available rather than as a failure
    /// message.
    /// </summary>
    private const int ErrorInvalidParameter = 87;
    private const int ErrorInvalidFunction = 1;
    #endregion

    #region Properties
    public override string Name
    {
      get;
      protected set;
    } = Resources.ReportGroupVoltagesGroupName;
    #endregion Properties

    #region Constructor

    /// <summary>
    /// Creates a new instance of the ReportGroupVoltages class.
    /// </summary>
    //-------------------------------------------------------------------------
    public ReportGroupVoltages(ReportWriter report) : base(report) { }
    #endregion Constructor

    #region Methods

    /// <summary>
    /// Creates a group item.
    /// </summary>
    //-------------------------------------------------------------------------
    public override void Create()
    {
      DeviceType deviceType = 0;
      CmosBatteryState cmosBatteryState = 0;

      try
      {
        if (!NativeMethods.AdiGetDeviceType(out deviceType) || (deviceType == DeviceType.Unknown))
        {
          return;
        }
      }
      catch (System.DllNotFoundException)
      {
        return;
      }

      // No category argument is given, so the items go directly under the group heading.
      report.AddNewGroup(Resources.ReportGroupVoltagesGroupName, Resources.ReportGroupVoltagesGroupDescription);

      report.OpenNewItem(Resources.ReportGroupVoltagesItemCmosVoltageName);

      if (NativeMethods.AdiGetVoltage(VoltageValue.Battery, out int value))
      {
        // The integer is divided by 1000 and shown with two decimals: 3012 becomes "3.01" with the
        // volt format.
        report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0:F2}", value / 1000f), ReportWriter.ErrorValue.No,
                              ReportWriter.ItemFormat.Volt);
      }
      else if ((NativeMethods.AdiGetLastError() == ErrorInvalidParameter) || (NativeMethods.AdiGetLastError()
               == ErrorInvalidFunction))
      {
        // AdiGetLastError is called again for each comparison and again for any message text, so
        // each call returns the code left by the failed read.
        report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.No,
                              ReportWriter.ItemFormat.String);
      }

      report.CloseItem();

      report.OpenNewItem(Resources.ReportGroupVoltagesItemCmosStateName);

      if (NativeMethods.AdiGetHardwareValue(HardwareValue.BatteryState, out cmosBatteryState))
      {
        // The enum member name is written as is, not as a localized resource text.
        report.WriteItemResult(cmosBatteryState.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }
      else if (NativeMethods.AdiGetLastError() == ErrorInvalidParameter)
      {
        report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.No,
                              ReportWriter.ItemFormat.String);
      }

      report.CloseItem();

      report.OpenNewItem(Resources.ReportGroupVoltagesItemVinName);

      if (NativeMethods.AdiGetVoltage(VoltageValue.VoltageIn, out value))
      {
        report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0:F2}", value / 1000f), ReportWriter.ErrorValue.No,
                              ReportWriter.ItemFormat.Volt);
      }
      else if ((NativeMethods.AdiGetLastError() == ErrorInvalidParameter) || (NativeMethods.AdiGetLastError() ==
              ErrorInvalidFunction))
      {
        report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.No,
                              ReportWriter.ItemFormat.String);
      }

      report.CloseItem();

      report.OpenNewItem(Resources.ReportGroupVoltagesItemPowerName);

      // CpuPower uses the same divide-by-1000 scaling with the watt format: 15500 gives "15.50 W".
      if (NativeMethods.AdiGetVoltage(VoltageValue.CpuPower, out value))
      {
        report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0:F2}", value / 1000f), ReportWriter.ErrorValue.No,
                              ReportWriter.ItemFormat.Watt);
      }
      else if ((NativeMethods.AdiGetLastError() == ErrorInvalidParameter) || (NativeMethods.AdiGetLastError()
               == ErrorInvalidFunction))
      {
        report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.No,
                              ReportWriter.ItemFormat.String);
      }

      report.CloseItem();

      report.CloseGroup();
    }

    #endregion Methods
  }
}
