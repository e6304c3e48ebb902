/*
 * Adds the firmware section to the report. Create first checks that the device type can be read
 * and is known. It then opens a group, writes the BIOS version and build date items, and closes
 * the group. Each item is opened, given either the firmware string or the last native error
 * message marked as failed, and then closed.
 */
using System;
using System.ComponentModel;
using VALVINOR.Adi.Interop;
using VALVINOR.Hmi.Report.Library.Properties;

namespace VALVINOR.Hmi.Report.Library
{
  internal class ReportGroupBios : ReportGroup
  {
    public override String Name { get; protected set; } = Resources.ReportGroupBiosGroupName;

    public ReportGroupBios(ReportWriter report) : base(report)
    {
    }

    public override void Create()
    {
      DeviceType type = default;
      // If the device type cannot be read, is unknown, or the native library cannot be found, the
      // whole group is skipped and nothing is added to the report.
      try
      {
        if (!NativeMethods.AdiGetDeviceType(out type) || type == DeviceType.Unknown)
        {
          return;
        }
      }
      catch (DllNotFoundException)
      {
        return;
      }

      // Items may only be written between this call and the matching CloseGroup below.
      report.AddNewGroup(Resources.ReportGroupBiosGroupName, Resources.ReportGroupBiosGroupDescription, null, null);

      ReportItemBios();

      report.CloseGroup();
    }

    private void ReportItemBios()
    {
      // Firmware Version
      report.OpenNewItem(Resources.ReportGroupBiosItemVersionName, null);
      if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.BiosVersion, out String biosVersion))
      {
        report.WriteItemResult(biosVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }
      else
      {
        // On failure, the item carries the system message for the native last error code and is
        // flagged as Failed.
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
      }
      report.CloseItem();

      // Build Date
      report.OpenNewItem(Resources.ReportGroupBiosItemBuildDateName, null);
      if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.BiosDate, out String buildDate))
      {
        report.WriteItemResult(buildDate, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
      }
      else
      {
        report.WriteItemResult(new Win32Exception(NativeMethods.AdiGetLastError()).Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
      }
      report.CloseItem();
    }
  }
}
