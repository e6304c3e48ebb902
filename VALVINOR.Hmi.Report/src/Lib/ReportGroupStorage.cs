/*
 * Builds the storage section of a report from WMI data. For each SCSI or IDE disk it writes the
 * model, serial number, firmware revision and size, then a SMART subcategory with the
 * failure-prediction status and a table of attributes. The three root\wmi failure-prediction
 * queries run once before the disk loop. Their enumerators are then Reset and scanned again for
 * every disk, and an entry belongs to a disk when its InstanceName contains that disk's lowercased
 * PNP device ID. Access-denied, not-supported and other management errors met during these scans
 * are written as item results rather than passed on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using VALVINOR.Hmi.Report.Lib.Properties;

namespace VALVINOR.Hmi.Report.Lib
{
    internal class ReportGroupStorage : ReportGroup
    {
        public override string Name { get; protected set; } = Resources.ReportGroupStorageGroupName;

        #region Nested Types

        /// <summary>
        /// One parsed SMART attribute entry. Id, Current, Worst and RawData come from the drive
        /// data block, and Threshold comes from the threshold block at the same entry offset.
        /// </summary>
        private class SmartAttribute
        {
            public byte Id { get; set; }

            public byte Current { get; set; }

            public byte Worst { get; set; }

            public byte Threshold { get; set; }

            public int RawData { get; set; }

            /// <summary>
            /// True when Current is at or above Threshold.
            /// </summary>
            public bool IsOk { get; set; }
        }

        #endregion Nested Types

        /// <summary>
        /// 2^30 bytes. A size above this is written in gigabytes, and anything up to it in
        /// megabytes.
        /// </summary>
        private const ulong memorySize1gb = 1073741824;

        /// <summary>
        /// 2^20 bytes, the divisor for the megabyte branch.
        /// </summary>
        private const ulong memorySize1mb = 1048576;

        #region Constructors

        /// <summary>
        /// Keeps the writer in the base class; Create writes through it as report.
        /// </summary>
        public ReportGroupStorage(ReportWriter report) : base(report)
        {
        }

        #endregion Constructors

        #region Public

        /// <summary>
        /// Writes one category per disk into a single group, and each item is opened, given one
        /// result and closed in sequence. CloseGroup runs once, after the last disk.
        /// </summary>
        public override void Create()
        {
            var groupCreated = false;
            // One searcher is reused for the three failure-prediction classes in root\wmi. Only
            // the Query changes between calls.
            // Searchers, collections and enumerators are disposed when Create is left.
            using var wmiSearcher = new ManagementObjectSearcher();
            // The scope has to be set before the queries below, because the failure-prediction
            // classes live in root\wmi and not in the default namespace.
            wmiSearcher.Scope = new ManagementScope(@"\root\wmi");
            wmiSearcher.Query = new SelectQuery("MSStorageDriver_FailurePredictData");
            using var smartDataCollection = wmiSearcher.Get();
            using var smartData = smartDataCollection.GetEnumerator();
            wmiSearcher.Query = new SelectQuery("MSStorageDriver_FailurePredictThresholds");
            using var smartThresholdCollection = wmiSearcher.Get();
            using var smartThreshold = smartThresholdCollection.GetEnumerator();
            wmiSearcher.Query = new SelectQuery("MSStorageDriver_FailurePredictStatus");
            using var smartStatusCollection = wmiSearcher.Get();
            using var smartStatus = smartStatusCollection.GetEnumerator();
            // A separate searcher in the default scope, for the disk list itself.
            using var diskSearcher = new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_DiskDrive WHERE interfaceType='SCSI' OR interfaceType='IDE'"));
            using var disks = diskSearcher.Get();
            foreach (var disk in disks)
            {
                // The first disk opens the group together with its own category, and every later
                // disk only adds a category.
                if (!groupCreated)
                {
                    report.AddNewGroup(Resources.ReportGroupStorageGroupName, Resources.ReportGroupStorageGroupDescription, disk["Model"].ToString(), Resources.ReportGroupStorageSubcategoryStorageInfo);
                    groupCreated = true;
                }
                else
                {
                    report.AddNewCategory(disk["Model"].ToString(), Resources.ReportGroupStorageSubcategoryStorageInfo);
                }

                report.OpenNewItem(Resources.ReportGroupStorageItemSerialNumberName, null);
                report.WriteItemResult(disk["SerialNumber"].ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();
                report.OpenNewItem(Resources.ReportGroupStorageItemFirmwareVersionName, null);
                report.WriteItemResult(disk["FirmwareRevision"].ToString(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                report.CloseItem();
                report.OpenNewItem(Resources.ReportGroupStorageItemSizeName, null);
                // Size is in bytes. For example, 500107862016 is above 2^30 and gives "465.76" GB,
                // while 536870912 gives "512.00" MB. A disk of exactly 2^30 bytes takes the else
                // branch and shows "1024.00" MB.
                var deviceSize = Convert.ToUInt64(disk["Size"]);
                if (deviceSize > memorySize1gb)
                {
                    report.WriteItemResult(string.Format("{0:F2}", deviceSize / (float)memorySize1gb), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                }
                else
                {
                    report.WriteItemResult(string.Format("{0:F2}", deviceSize / (float)memorySize1mb), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);
                }

                report.CloseItem();
                // Lowercased so the Contains checks below match regardless of case, since the
                // instance names are lowercased as well.
                var pnpDeviceId = Convert.ToString(disk["PNPDeviceID"]).ToLower();
                report.AddNewSubCategory(Resources.ReportGroupStorageSubcategorySmart);
                report.OpenNewItem(Resources.ReportGroupStorageItemPredictFailureStatusName, null);
                // Reset lets each disk scan the shared status collection from its start, because
                // the previous disk may have stopped partway through it.
                smartStatus.Reset();
                ManagementObject driveStatus = null;
                try
                {
                    while (smartStatus.MoveNext())
                    {
                        driveStatus = (ManagementObject)smartStatus.Current;
                        if (Convert.ToString(driveStatus["InstanceName"]).ToLower().Contains(pnpDeviceId))
                        {
                            report.WriteItemResult(Convert.ToBoolean(driveStatus["PredictFailure"]) ? Resources.ReportGroupStorageItemPredictFailureStatusError : Resources.ReportGroupStorageItemPredictFailureStatusOk, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                            break;
                        }
                        // Cleared on a mismatch so that after the loop a null value means this
                        // disk had no status entry. The attribute table later depends on this same
                        // variable.
                        driveStatus = null;
                    }

                    if (driveStatus == null)
                    {
                        report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    }
                }
                catch (ManagementException ex)
                {
                    // Not-supported and access-denied are reported as plain text with no error
                    // flag, and any other management error is reported as a failure with its
                    // message.
                    if (ex.ErrorCode == ManagementStatus.NotSupported)
                    {
                        report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    }
                    else if (ex.ErrorCode == ManagementStatus.AccessDenied)
                    {
                        report.WriteItemResult(Resources.ReportGroupStorageAdminRightsRequired, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    }
                    else
                    {
                        report.WriteItemResult(ex.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                    }
                }

                report.CloseItem();
                report.OpenNewItem(Resources.ReportGroupStorageItemSmartAttributesName, null);
                smartData.Reset();
                ManagementObject driveData = null;
                try
                {
                    while (smartData.MoveNext())
                    {
                        driveData = (ManagementObject)smartData.Current;
                        // Only locates the drive's data entry here; nothing is written until the
                        // threshold entry has been found too.
                        if (Convert.ToString(driveData["InstanceName"]).ToLower().Contains(pnpDeviceId))
                        {
                            break;
                        }
                        driveData = null;
                    }
                }
                catch (ManagementException ex)
                {
                    // A failed data scan ends this disk's work. The error text becomes the
                    // attributes item's result, the item is closed, and continue skips the
                    // threshold scan and the table.
                    driveData = null;
                    if (ex.ErrorCode == ManagementStatus.AccessDenied)
                    {
                        report.WriteItemResult(Resources.ReportGroupStorageAdminRightsRequired, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    }
                    else if (ex.ErrorCode == ManagementStatus.NotSupported)
                    {
                        report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    }
                    else
                    {
                        report.WriteItemResult(ex.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                    }
                    report.CloseItem();
                    continue;
                }

                // Threshold entries are found the same way, and an error here also closes the item
                // and moves on to the next disk.
                smartThreshold.Reset();
                ManagementObject threshold = null;
                try
                {
                    while (smartThreshold.MoveNext())
                    {
                        threshold = (ManagementObject)smartThreshold.Current;
                        if (Convert.ToString(threshold["InstanceName"]).ToLower().Contains(pnpDeviceId))
                        {
                            break;
                        }

                        threshold = null;
                    }
                }
                catch (ManagementException ex)
                {
                    threshold = null;
                    if (ex.ErrorCode == ManagementStatus.AccessDenied)
                    {
                        report.WriteItemResult(Resources.ReportGroupStorageAdminRightsRequired, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    }
                    else if (ex.ErrorCode == ManagementStatus.NotSupported)
                    {
                        report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                    }
                    else
                    {
                        report.WriteItemResult(ex.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                    }
                    report.CloseItem();
                    continue;
                }

                var attributes = new List<SmartAttribute>();
                var status = false;
                // The table is built only when data, threshold and status entries were all
                // matched. A missing status entry alone therefore gives "not available" for the
                // attributes too.
                if (driveData != null && threshold != null && driveStatus != null)
                {
                    // Both VendorSpecific arrays are read as 12-byte entries. In each entry the Id
                    // is at offset 2, Current at 5, Worst at 6 and a 4-byte RawData at 7. The
                    // threshold array keeps its value at offset 3 of the same entry.
                    byte[] data = (byte[])driveData["VendorSpecific"], thresholds = (byte[])threshold["VendorSpecific"];
                    // At most 30 entries are read (360 = 30 × 12), and shorter arrays are cut to
                    // whole entries. For example, a 512-byte array gives 30 and a 100-byte array
                    // gives 8.
                    var iterations = data.Length > 360 ? 30 : data.Length / 12;
                    for (var i = 0; i < iterations; i++)
                    {
                        var index = i * 12;
                        // Entries whose Id byte is zero are treated as empty slots and skipped.
                        if (data[index + 2] != 0)
                        {
                            var attribute = new SmartAttribute()
                            {
                                Id = data[index + 2],
                                Current = data[index + 5],
                                Worst = data[index + 6],
                                RawData = BitConverter.ToInt32(data, index + 7),
                                Threshold = thresholds[index + 3],
                            };
                            // For example, Current 100 against Threshold 97 is OK, but Current 90
                            // against 97 is an error and marks the whole table.
                            attribute.IsOk = attribute.Current >= attribute.Threshold;
                            if (!attribute.IsOk)
                            {
                                status = true;
                            }

                            attributes.Add(attribute);
                        }
                    }
                }

                if (attributes.Count != 0)
                {
                    // Sorted by Id so the table reads in attribute order, whatever the slot order
                    // in the raw block.
                    attributes = attributes.OrderBy(x => x.Id).ToList();
                    var builder = new StringBuilder();
                    // Header and rows use the same right-aligned widths so the columns line up in
                    // the raw text result.
                    builder.AppendLine($"{"ID",3} {"Current",7} {"Worst",5} {"Threshold",9} {"Data",11} {"Status",6}");
                    foreach (var attribute in attributes)
                    {
                        builder.AppendLine($"{attribute.Id,3} {attribute.Current,7} {attribute.Worst,5} {attribute.Threshold,9} {attribute.RawData,11} {(attribute.IsOk ? "OK" : "Error"),6}");
                    }

                    // If any attribute is below its threshold, the item is flagged with the
                    // Another error value; otherwise no error is flagged.
                    report.WriteItemResult(builder.ToString(), status ? ReportWriter.ErrorValue.Another : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
                }
                else
                {
                    // Reached when no entries matched or every slot had Id zero.
                    report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                }

                report.CloseItem();
            }

            // Closes the group once, after all disks have been written.
            report.CloseGroup();
        }

        #endregion Public
    }
}
