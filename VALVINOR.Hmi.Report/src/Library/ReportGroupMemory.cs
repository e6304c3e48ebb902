/*
 * Writes a memory report group that reads one Win32_OperatingSystem instance from WMI and reports
 * physical memory, page file and virtual memory. Each area gets three values: total, free and
 * load. The first category comes from AddNewGroup, and the page file and virtual memory categories
 * are added with AddNewCategory before their items. Every value is written as an OpenNewItem,
 * WriteItemResult, CloseItem sequence, and CloseGroup ends the group.
 */
using System;
using System.Globalization;
using System.Management;

namespace VALVINOR.Hmi.Report.Library
{
    internal class ReportGroupMemory : ReportGroup
    {
        /// <summary>
        /// The WMI memory properties read here are in kilobytes, so 1024 * 1024 of them make one
        /// gigabyte; values above this are shown in GB and the rest in MB.
        /// </summary>
        private const UInt64 memorySize1gb = 1024 * 1024;

        #region Constructor

        public ReportGroupMemory(ReportWriter report) : base(report)
        {
        }

        #endregion

        #region ReportGroup

        public override string Name { get; protected set; } = Properties.Resources.ReportGroupMemoryGroupName;

        /// <summary>
        /// Items are appended to the current category in the order they are written, so moving a
        /// region also moves its item in the report.
        /// </summary>
        public override void Create()
        {
            report.AddNewGroup(Properties.Resources.ReportGroupMemoryGroupName, Properties.Resources.ReportGroupMemoryGroupDescription, Properties.Resources.ReportGroupMemoryCategoryPhysicalMem, null);

            using (var searcher = new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_OperatingSystem")))
            using (var result = searcher.Get())
            {
                // Each management object is disposed by the inner using, including the one left by
                // the break; when the query returns no instance the group is still added and
                // closed, just without items.
                foreach (var managementBaseObject in result)
                using (managementBaseObject)
                {
                    var operatingSystem = (ManagementObject)managementBaseObject;

                    #region Physical Memory: Total

                    report.OpenNewItem(Properties.Resources.ReportGroupMemoryItemPhysicalMemTotalName, null);

                    // Convert.ToUInt64 turns a missing (null) property into 0, which then takes
                    // the MB branch.
                    var memVal = Convert.ToUInt64(operatingSystem["TotalVisibleMemorySize"], CultureInfo.CurrentCulture);
                    // Example: 8388608 KB is above the threshold, so 8388608 / 1048576f gives
                    // "8.00" GB; 524288 KB takes the else branch and 524288 / 1024f gives "512" MB
                    // with the default float format and no fixed decimals. Exactly 1048576 KB is
                    // not above the threshold and shows as "1024" MB.
                    if (memVal > memorySize1gb)
                        report.WriteItemResult($"{memVal / (memorySize1gb * 1f):F2}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                    else
                        report.WriteItemResult($"{memVal / 1024f}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);

                    report.CloseItem();

                    #endregion

                    #region Physical Memory: Free

                    report.OpenNewItem(Properties.Resources.ReportGroupMemoryItemPhysicalMemFreeName, null);

                    var freeMemVal = Convert.ToUInt64(operatingSystem["FreePhysicalMemory"], CultureInfo.CurrentCulture);
                    if (freeMemVal > memorySize1gb)
                        report.WriteItemResult($"{freeMemVal / (memorySize1gb * 1f):F2}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                    else
                        report.WriteItemResult($"{freeMemVal / 1024f}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);

                    report.CloseItem();

                    #endregion

                    #region Physical Memory: Load

                    report.OpenNewItem(Properties.Resources.ReportGroupMemoryItemPhysicalMemLoadName, null);
                    // Load is the used share of the total, rounded to a whole percent: 8000000 KB
                    // total with 2000000 KB free gives 6000000 / 8000000 * 100 = 75.
                    report.WriteItemResult($"{Math.Round((memVal - freeMemVal) * 1.0 / memVal * 100)}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Percent);
                    report.CloseItem();

                    #endregion

                    #region PageFile Memory: Total

                    report.AddNewCategory(Properties.Resources.ReportGroupMemoryCategoryPageFile, null);
                    report.OpenNewItem(Properties.Resources.ReportGroupMemoryItemPageFileEnabledName, null);

                    // A page file size above zero counts as enabled; a missing property converts
                    // to 0 and reports Disabled.
                    var pageFileVal = Convert.ToUInt64(operatingSystem["SizeStoredInPagingFiles"], CultureInfo.CurrentCulture);
                    if (pageFileVal > 0)
                        report.WriteItemResult(Properties.Resources.Enabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);
                    else
                        report.WriteItemResult(Properties.Resources.Disabled, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.EnableDisable);

                    report.CloseItem();

                    // The size, free and load items are written only when a page file exists,
                    // which also keeps the load below from dividing by a zero size.
                    if (pageFileVal > 0)
                    {
                        report.OpenNewItem(Properties.Resources.ReportGroupMemoryItemPageFileTotalName, null);

                        if (pageFileVal > memorySize1gb)
                            report.WriteItemResult($"{pageFileVal / (memorySize1gb * 1f):F2}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                        else
                            report.WriteItemResult($"{pageFileVal / 1024f}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);

                        report.CloseItem();

                        #endregion

                        #region PageFile Memory: Free

                        report.OpenNewItem(Properties.Resources.ReportGroupMemoryItemPageFileFreeName, null);

                        var freePageFileVal = Convert.ToUInt64(operatingSystem["FreeSpaceInPagingFiles"], CultureInfo.CurrentCulture);
                        if (freePageFileVal > memorySize1gb)
                            report.WriteItemResult($"{freePageFileVal / (memorySize1gb * 1f):F2}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                        else
                            report.WriteItemResult($"{freePageFileVal / 1024f}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);

                        report.CloseItem();

                        #endregion

                        #region PageFile Memory: Load

                        report.OpenNewItem(Properties.Resources.ReportGroupMemoryItemPageFileLoadName, null);
                        // Same rounded used-percentage as for physical memory, based on the page
                        // file size rather than physical memory.
                        report.WriteItemResult($"{Math.Round((pageFileVal - freePageFileVal) * 1.0 / pageFileVal * 100)}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Percent);
                        report.CloseItem();

                        #endregion
                    }

                    #region Virtual Memory: Total

                    // This category is added whether or not the page file items were written.
                    report.AddNewCategory(Properties.Resources.ReportGroupMemoryCategoryVirtualMem, null);
                    report.OpenNewItem(Properties.Resources.ReportGroupMemoryItemVirtualMemTotalName, null);

                    var totVirtMemVal = Convert.ToUInt64(operatingSystem["TotalVirtualMemorySize"], CultureInfo.CurrentCulture);
                    if (totVirtMemVal > memorySize1gb)
                        report.WriteItemResult($"{totVirtMemVal / (memorySize1gb * 1f):F2}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                    else
                        report.WriteItemResult($"{totVirtMemVal / 1024f}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);

                    report.CloseItem();

                    #endregion

                    #region Virtual Memory: Free

                    report.OpenNewItem(Properties.Resources.ReportGroupMemoryItemVirtualMemFreeName, null);

                    var freeVirtMemVal = Convert.ToUInt64(operatingSystem["FreeVirtualMemory"], CultureInfo.CurrentCulture);
                    if (freeVirtMemVal > memorySize1gb)
                        report.WriteItemResult($"{freeVirtMemVal / (memorySize1gb * 1f):F2}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                    else
                        report.WriteItemResult($"{freeVirtMemVal / 1024f}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);

                    report.CloseItem();

                    #endregion

                    #region Virtual Memory: Load

                    report.OpenNewItem(Properties.Resources.ReportGroupMemoryItemVirtualMemLoadName, null);
                    // Same rounded used-percentage as above, computed from the total and free
                    // virtual memory.
                    report.WriteItemResult($"{Math.Round((totVirtMemVal - freeVirtMemVal) * 1.0 / totVirtMemVal * 100)}", ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.Percent);
                    report.CloseItem();

                    #endregion

                    // Only the first operating system instance is reported.
                    break;
                }
            }

            // Ends the memory group after the using blocks have released the searcher and the
            // result collection.
            report.CloseGroup();
        }

        #endregion
    }
}
