/*
 * Adds a voltages section to the report when the ADI driver reports a device type, and skips it
 * without output if the driver library is missing or no device is found. Create then writes four
 * items in order, each from one driver call: CMOS battery voltage, CMOS battery state, automation
 * input voltage and automation power. A read the driver rejects with ERROR_INVALID_PARAMETER shows
 * as not available, as does ERROR_INVALID_FUNCTION for the three voltage reads. Any other failure
 * shows the Win32 error text. Every item in this group is written with ErrorValue.No.
 */
namespace VALVINOR.Hmi.Report.Lib
{
  using System;
  using System.ComponentModel;
  using System.Runtime.InteropServices;
  using VALVINOR.Adi.Interop;
  using Properties;

  /// <summary>
  /// Creates the report group for voltages
  /// </summary>
  internal class ReportGroupVoltages : ReportGroup
  {
    /// <summary>
    /// Gets the name of this report
    /// </summary>
    public override string Name { get; protected set; } = Resources.ReportGroupVoltagesGroupName;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportGroupVoltages"/> class.
    /// </summary>
    /// <param name="report">The report ro add the group to</param>
    public ReportGroupVoltages(ReportWriter report)
      : base(report)
    {
    }

    /// <summary>
    /// Creates the report group
    /// </summary>
    public override void Create()
    {
      // Shared by the three AdiGetVoltage calls, each of which either refills it or fails.
      int value;

      // Only create report group if we are running on Automation 07/09/08
      CmosBatteryState state;
      DeviceType deviceType;

      try
      {
        if (!NativeMethods.AdiGetDeviceType(out deviceType) || deviceType == DeviceType.None)
        {
          return;
        }
      }
      catch (DllNotFoundException)
      {
        // Ignore dependency exception if AdiDevice driver is not available.
        return;
      }

      // Create report group
      report.AddNewGroup(Resources.ReportGroupVoltagesGroupName, Resources.ReportGroupVoltagesGroupDescription);

      // Cmos battery voltage
      report.OpenNewItem(Resources.ReportGroupVoltagesItemCmosVoltageName);
      // The integer is divided by 1000 and shown with two decimals, so 3012 becomes 3.01. The
      // power item further down uses the same scaling.
      if (NativeMethods.AdiGetVoltage(VoltageValue.Cmos, out value))
      {
        report.WriteItemResult($"{value / 1000f:F2}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Volt);
      }
      else if (Marshal.GetLastWin32Error() == NativeMethods.ERROR_INVALID_PARAMETER || Marshal.GetLastWin32Error() == NativeMethods.ERROR_INVALID_FUNCTION)
      {
        report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }

      report.CloseItem();

      // Cmos status
      report.OpenNewItem(Resources.ReportGroupVoltagesItemCmosStateName);
      // The state is written by its enum name. Only ERROR_INVALID_PARAMETER counts as not
      // available here, while ERROR_INVALID_FUNCTION falls through to the error-text branch.
      if (NativeMethods.AdiGetHardwareValue(HardwareValue.CmosBatteryState, out state))
      {
        report.WriteItemResult(state.ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }
      else if (Marshal.GetLastWin32Error() == NativeMethods.ERROR_INVALID_PARAMETER)
      {
        report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }

      report.CloseItem();

      // Automation Input voltage
      report.OpenNewItem(Resources.ReportGroupVoltagesItemVinName);
      if (NativeMethods.AdiGetVoltage(VoltageValue.AutomationInput, out value))
      {
        report.WriteItemResult($"{value / 1000f:F2}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Volt);
      }
      else if (Marshal.GetLastWin32Error() == NativeMethods.ERROR_INVALID_PARAMETER || Marshal.GetLastWin32Error() == NativeMethods.ERROR_INVALID_FUNCTION)
      {
        report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }

      report.CloseItem();

      // Automation power
      report.OpenNewItem(Resources.ReportGroupVoltagesItemPowerName);
      if (NativeMethods.AdiGetVoltage(VoltageValue.AutomationPower, out value))
      {
        report.WriteItemResult($"{value / 1000f:F2}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Watt);
      }
      else if (Marshal.GetLastWin32Error() == NativeMethods.ERROR_INVALID_PARAMETER || Marshal.GetLastWin32Error() == NativeMethods.ERROR_INVALID_FUNCTION)
      {
        report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }

      report.CloseItem();

      // CloseGroup pairs with the AddNewGroup above. The early returns happen before the group is
      // opened, so they need no close.
      report.CloseGroup();
    }
  }
}
