/*
 * Writes a fan group holding the minimum fan speeds reported by the native library for the driver
 * and for the housing. Nothing is written unless the library loads and reports a device type other
 * than None. The group is opened lazily by the first successful read, so if neither value can be
 * read no group appears.
 */
using ReportResources = VALVINOR.Hmi.Report.Lib.Properties.Resources;
using System;
using VALVINOR.Adi.Interop;

namespace VALVINOR.Hmi.Report.Lib
{
    internal class ReportGroupFan : ReportGroup
    {
        public ReportGroupFan(ReportWriter report) : base(report)
        {

        }

        public override string Name { get; protected set; } = ReportResources.ReportGroupFanGroupName;

        public override void Create()
        {
            // Records whether AddNewGroup has already run. This stops the housing block from
            // opening a second group and makes CloseGroup run only when a group exists.
            bool reportGroupCreated = false;
            DeviceType deviceType = default(DeviceType);
            try
            {
                if (!NativeMethods.AdiGetDeviceType(ref deviceType))
                    return;
                if (deviceType == DeviceType.None)
                    return;
            }
            catch (DllNotFoundException)
            {
                return;
            }

            byte minFanSpeed;
            if (NativeMethods.AdiGetFanValue(FanValue.DriverMinfanSpeed, out minFanSpeed))
            {
                report.AddNewGroup(ReportResources.ReportGroupFanGroupName, ReportResources.ReportGroupFanGroupDescription,
                    null, null);
                report.OpenNewItem(ReportResources.ReportGroupFanItemFanMinSpeedName, null);
                // A value of 0 is shown as "Auto", where the format string has no placeholder and
                // ignores the argument. Any other value becomes a percentage, e.g. 35 gives "35%".
                report.WriteItemResult(string.Format(minFanSpeed == 0 ? "Auto" : "{0}%", minFanSpeed),
                  ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();
                reportGroupCreated = true;
            }

            // minFanSpeed is reused; the out parameter overwrites the driver value.
            if (NativeMethods.AdiGetFanValue(FanValue.HousingMinfanSpeed, out minFanSpeed))
            {
                if (!reportGroupCreated)
                {
                    report.AddNewGroup(ReportResources.ReportGroupFanGroupName, ReportResources.ReportGroupFanGroupDescription,
                    null, null);
                    reportGroupCreated = true;
                }

                report.OpenNewItem(ReportResources.ReportGroupFanItemFanMinSpeedName, null);
                report.WriteItemResult(string.Format(minFanSpeed == 0 ? "Auto" : "{0}%", minFanSpeed),
                  ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();
            }

            // Skipped when both reads failed, because no group was opened to close.
            if (reportGroupCreated)
                report.CloseGroup();
        }
    }
}
