/*
 * Writes a CPU group into the report from two sources. The first source is WMI: name, caption,
 * vendor, maximum clock speed and core count of the first processor returned. The second is the
 * native device library: board name and CPU temperature, written only when it reports a device
 * type other than None. Every value follows the writer's open-item, write-result, close-item
 * sequence, and everything sits between AddNewGroup and CloseGroup. When the native library cannot
 * be loaded, the DllNotFoundException is swallowed and the group keeps just the WMI data.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using VALVINOR.Adi.Interop;
using ReportResources = VALVINOR.Hmi.Report.Lib.Properties.Resources;
using System.Management;

namespace VALVINOR.Hmi.Report.Lib
{
    /// <summary>
    /// Report group for processor data; unlike the other device groups it is always created,
    /// because the WMI part does not depend on the native library.
    /// </summary>
    internal class ReportGroupCpu : ReportGroup
    {
        public ReportGroupCpu(ReportWriter report) : base (report)
        {

        }

        /// <summary>
        /// Initialised from the same resource string that Create passes to AddNewGroup as the group
        /// title.
        /// </summary>
        public override string Name { get; protected set; } = ReportResources.ReportGroupCpuGroupName;

        /// <summary>
        /// CloseGroup must stay last so that every item written by CpuInfo and Temperature lands
        /// inside the group. Temperature is called after CpuInfo because it may add a category of
        /// its own.
        /// </summary>
        public override void Create()
        {
            // The group's first category is passed here, so CpuInfo's items go under it without a
            // separate AddNewCategory call.
            report.AddNewGroup(ReportResources.ReportGroupCpuGroupName, ReportResources.ReportGroupCpuGroupDescription,
            ReportResources.ReportGroupCpuCategoryId, null);

            CpuInfo();
            Temperature();

            report.CloseGroup();
        }

        /// <summary>
        /// Board type needs a device type read before it, so that the item is skipped on plain PCs.
        /// </summary>
        private void CpuInfo()
        {
            using ManagementObjectSearcher mos = new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_Processor"));
            using ManagementObjectCollection processors = mos.Get();

            // The using disposes each ManagementObject. The break after the first pass means a
            // machine with several processors still shows a single set of items.
            foreach (ManagementObject processor in processors)
            using (processor)
            {
                report.OpenNewItem(ReportResources.ReportGroupCpuItemCpuNameName, null);
                report.WriteItemResult(processor["Name"].ToString(), ReportWriter.ErrorValue.No,
                ReportWriter.ItemFormat.String);
                report.CloseItem();
                report.OpenNewItem(ReportResources.ReportGroupCpuItemCpuIdName, null);
                report.WriteItemResult(processor["Caption"].ToString(), ReportWriter.ErrorValue.No,
                ReportWriter.ItemFormat.String);
                report.CloseItem();
                report.OpenNewItem(ReportResources.ReportGroupCpuItemVendorName, null);
                report.WriteItemResult(processor["Manufacturer"].ToString(), ReportWriter.ErrorValue.No,
                ReportWriter.ItemFormat.String);
                report.CloseItem();
                report.OpenNewItem(ReportResources.ReportGroupCpuItemSpeedName, null);
                // MaxClockSpeed is written as WMI returns it; the Mhz format only labels it.
                report.WriteItemResult(processor["MaxClockSpeed"].ToString(), ReportWriter.ErrorValue.No,
                  ReportWriter.ItemFormat.Mhz);
                report.CloseItem();
                report.OpenNewItem(ReportResources.ReportGroupCpuItemCoresName, null);
                report.WriteItemResult(processor["NumberOfCores"].ToString(), ReportWriter.ErrorValue.No,
                  ReportWriter.ItemFormat.Decimal);
                report.CloseItem();
                break;
            }

            // AdiGetDeviceType fills deviceType by ref. A false return or DeviceType.None both
            // skip the board item.
            DeviceType deviceType = default(DeviceType);
            try
            {
                if (NativeMethods.AdiGetDeviceType(ref deviceType))
                {
                    if (deviceType != DeviceType.None)
                    {
                        string boardType;
                        // The item is opened before the lookup, so each of the three outcomes
                        // below writes exactly one result before the shared CloseItem.
                        report.OpenNewItem(ReportResources.ReportGroupCpuItemBoardTypeName, null);
                        // On failure, last Win32 error 87 is shown as NotAvailable without an
                        // error flag. Any other code is turned into its system message via
                        // Win32Exception and marked Failed.
                        if (NativeMethods.AdiGetHardwareValue(HardwareValue.DriverBoardName, out boardType))
                            report.WriteItemResult(boardType, ReportWriter.ErrorValue.No,
                              ReportWriter.ItemFormat.String);
                        else if (Marshal.GetLastWin32Error() == 87)
                            report.WriteItemResult(ReportResources.NotAvailable, ReportWriter.ErrorValue.No,
                                ReportWriter.ItemFormat.String);
                        else
                            report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message, ReportWriter.ErrorValue.Failed,
                              ReportWriter.ItemFormat.String);
                        report.CloseItem();
                    }
                }
            }
            catch (DllNotFoundException)
            {
            }
        }

        /// <summary>
        /// Repeats the device-type check on its own, so it works whether or not CpuInfo found a
        /// device.
        /// </summary>
        private void Temperature()
        {
            DeviceType deviceType = default(DeviceType);
            try
            {
                if (NativeMethods.AdiGetDeviceType(ref deviceType))
                {
                    if (deviceType != DeviceType.None)
                    {
                        sbyte temp;
                        // temp is an sbyte, so "F2" only appends zero decimals, e.g. 45 becomes
                        // "45.00".
                        if (NativeMethods.AdiGetTemperature(TemperatureValue.Cpu, out temp))
                        {
                            bool alarm;
                            // The category is added only inside a result branch. When the read
                            // fails with error 87, no temperature category appears at all.
                            report.AddNewCategory(ReportResources.ReportGroupCpuCategoryTemp, null);
                            report.OpenNewItem(ReportResources.ReportGroupCpuItemTempName, null);
                            // If the alarm itself cannot be read, it counts as off and the
                            // temperature is written as ErrorValue.No. A raised alarm marks the
                            // value Minor.
                            if (!NativeMethods.AdiGetAlarm(AlarmValue.AlarmTemp, out alarm))
                                alarm = false;
                            report.WriteItemResult(temp.ToString("F2"), alarm ? ReportWriter.ErrorValue.Minor :
                            ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.DegreeCentigrade);
                            report.CloseItem();
                        }
                        else if (Marshal.GetLastWin32Error() != 87)
                        {
                            // The failure branch builds the same category and item, so the error
                            // message appears where the reading would have been.
                            report.AddNewCategory(ReportResources.ReportGroupCpuCategoryTemp, null);
                            report.OpenNewItem(ReportResources.ReportGroupCpuItemTempName, null);
                            report.WriteItemResult(new Win32Exception(Marshal.GetLastWin32Error()).Message,
                              ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                            report.CloseItem();
                        }
                    }
                }
            }
            catch (DllNotFoundException)
            {
            }
        }
    }
}
