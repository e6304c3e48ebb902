/*
 * Writes a Memory group from the first Win32_OperatingSystem instance that WMI returns. It covers
 * total, free and load percentage for physical memory, the page file and virtual memory, each in
 * its own category. The raw values are in kilobytes, as the division by 1024 to reach MB implies.
 * Every size follows the same rule: above 1048576 KB it is shown in GB with two decimals,
 * otherwise in MB. Page-file sizes and load appear only when the paging-file size is nonzero.
 */
using System;
using VALVINOR.Adi.Interop;
using ReportResources = VALVINOR.Hmi.Report.Lib.Properties.Resources;
using System.Management;

namespace VALVINOR.Hmi.Report.Lib
{
    internal class ReportGroupMemory : ReportGroup
    {
        /// <summary>
        /// 1048576 KB is 1024 × 1024 KB, i.e. 1 GB for KB input. A value exactly equal to it takes
        /// the MB branch and shows as "1024".
        /// </summary>
        private const ulong memorySize1gb = 1048576;

        public ReportGroupMemory(ReportWriter report) : base(report)
        {

        }

        public override string Name { get; protected set; } = ReportResources.ReportGroupMemoryGroupName;

        public override void Create()
        {
            report.AddNewGroup(ReportResources.ReportGroupMemoryGroupName, ReportResources.ReportGroupMemoryGroupDescription,
            ReportResources.ReportGroupMemoryCategoryPhysicalMem, null);
            using ManagementObjectSearcher mos = new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_OperatingSystem"));
            using ManagementObjectCollection operatingSystems = mos.Get();

            // The break after the first pass limits the report to one instance.
            foreach (ManagementObject operatingSystem in operatingSystems)
            {
                // memory values must be divided by 1024 --> result in Mb

                report.OpenNewItem(ReportResources.ReportGroupMemoryItemPhysicalMemTotalName, null);

                // Example: 8388608 KB exceeds the threshold, so it becomes 8388608 / 1048576 =
                // "8.00" GB. 524288 KB becomes 524288 / 1024 = "512" MB; the MB branch prints the
                // float without a fixed number of decimals.
                ulong totalMemory = Convert.ToUInt64(operatingSystem["TotalVisibleMemorySize"]);
                if (totalMemory > memorySize1gb)
                    report.WriteItemResult(string.Format("{0:F2}", (float)totalMemory / memorySize1gb),
                        ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                else
                    report.WriteItemResult(string.Format("{0}", (float)totalMemory / 1024),
                        ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);
                report.CloseItem();

                report.OpenNewItem(ReportResources.ReportGroupMemoryItemPhysicalMemFreeName, null);
                ulong freeMemory = Convert.ToUInt64(operatingSystem["FreePhysicalMemory"]);
                if (freeMemory > memorySize1gb)
                    report.WriteItemResult(string.Format("{0:F2}", (float)freeMemory / memorySize1gb),
                        ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                else
                    report.WriteItemResult(string.Format("{0}", (float)freeMemory / 1024),
                        ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);
                report.CloseItem();
                report.OpenNewItem(ReportResources.ReportGroupMemoryItemPhysicalMemLoadName, null);
                // Load is (total − free) / total × 100, rounded. For example, total 8388608 and
                // free 2097152 give 0.75 and so "75". Math.Round uses banker's rounding, so 62.5
                // gives 62.
                report.WriteItemResult(string.Format("{0}",
                    Math.Round((double)(totalMemory - freeMemory) / totalMemory * 100d)),
                    ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Percent);
                report.CloseItem();

                report.AddNewCategory(ReportResources.ReportGroupMemoryCategoryPageFile, null);
                report.OpenNewItem(ReportResources.ReportGroupMemoryItemPageFileEnabledName, null);
                // totalMemory is reused for the paging-file size. Zero means disabled, and it also
                // skips the size and load items below, whose load formula divides by this value.
                totalMemory = Convert.ToUInt64(operatingSystem["SizeStoredInPagingFiles"]);
                if (totalMemory > 0)
                    report.WriteItemResult(ReportResources.Enabled, ReportWriter.ErrorValue.No,
                        ReportWriter.ItemFormat.EnableDisable);
                else
                    report.WriteItemResult(ReportResources.Disabled, ReportWriter.ErrorValue.No,
                        ReportWriter.ItemFormat.EnableDisable);
                report.CloseItem();

                if (totalMemory > 0)
                {
                    report.OpenNewItem(ReportResources.ReportGroupMemoryItemPageFileTotalName, null);
                    if (totalMemory > memorySize1gb)
                        report.WriteItemResult(string.Format("{0:F2}", (float)totalMemory / memorySize1gb),
                            ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                    else
                        report.WriteItemResult(string.Format("{0}", (float)totalMemory / 1024),
                            ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);
                    report.CloseItem();

                    report.OpenNewItem(ReportResources.ReportGroupMemoryItemPageFileFreeName, null);
                    // freeMemory is reassigned only inside this block; the virtual-memory section
                    // sets it again before use.
                    freeMemory = Convert.ToUInt64(operatingSystem["FreeSpaceInPagingFiles"]);
                    if (freeMemory > memorySize1gb)
                        report.WriteItemResult(string.Format("{0:F2}", (float)freeMemory / memorySize1gb),
                            ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                    else
                        report.WriteItemResult(string.Format("{0}", (float)freeMemory / 1024),
                            ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);
                    report.CloseItem();

                    report.OpenNewItem(ReportResources.ReportGroupMemoryItemPageFileLoadName, null);
                    report.WriteItemResult(string.Format("{0}",
                        Math.Round((double)(totalMemory - freeMemory) / totalMemory * 100d)),
                        ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Percent);
                    report.CloseItem();
                }

                report.AddNewCategory(ReportResources.ReportGroupMemoryCategoryVirtualMem, null);
                report.OpenNewItem(ReportResources.ReportGroupMemoryItemVirtualMemTotalName, null);
                // totalMemory is reused once more, now for virtual memory, and passes through the
                // same GB/MB rule.
                totalMemory = Convert.ToUInt64(operatingSystem["TotalVirtualMemorySize"]);
                if (totalMemory > memorySize1gb)
                    report.WriteItemResult(string.Format("{0:F2}", (float)totalMemory / memorySize1gb),
                        ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                else
                    report.WriteItemResult(string.Format("{0}", (float)totalMemory / 1024),
                        ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);
                report.CloseItem();

                report.OpenNewItem(ReportResources.ReportGroupMemoryItemVirtualMemFreeName, null);
                freeMemory = Convert.ToUInt64(operatingSystem["FreeVirtualMemory"]);
                if (freeMemory > memorySize1gb)
                    report.WriteItemResult(string.Format("{0:F2}", (float)freeMemory / memorySize1gb),
                        ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                else
                    report.WriteItemResult(string.Format("{0}", (float)freeMemory / 1024),
                        ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);
                report.CloseItem();

                report.OpenNewItem(ReportResources.ReportGroupMemoryItemVirtualMemLoadName, null);
                // Same rounded load formula as above, applied to the virtual-memory totals.
                report.WriteItemResult(string.Format("{0}",
                    Math.Round((double)(totalMemory - freeMemory) / totalMemory * 100d)),
                  ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Percent);
                report.CloseItem();
                break;
            }

            // Reached even when WMI returns no instance, so the group is closed in every case; it
            // is then empty apart from its category.
            report.CloseGroup();
        }
    }
}
