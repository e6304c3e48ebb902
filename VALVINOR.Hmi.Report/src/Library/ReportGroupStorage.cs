/*
 * Builds the storage section of a report by querying WMI for SCSI and IDE disk drives and writing
 * one category per drive through the ReportWriter held by the base class. Each drive is first
 * probed as NVMe. NVMe drives take model, serial and firmware from the Nvme helper, use the WMI
 * property when that call throws, and report critical-warning flags plus a raw attribute table.
 * Other drives take their identity from WMI and use the Smart helper for a predicted-failure
 * status and a table of current, worst and threshold values. Items are written as OpenNewItem,
 * WriteItemResult, CloseItem, and a failed SMART read writes the error text and moves on to the
 * next drive.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Text;
using VALVINOR.Adi.Service;
using VALVINOR.Hmi.Report.Library.Properties;

namespace VALVINOR.Hmi.Report.Library
{
    /// <summary>
    /// Report group for storage devices; Create must run once per report, because it opens and
    /// closes its own group on the report writer.
    /// </summary>
    internal class ReportGroupStorage : ReportGroup
    {
        /// <summary>
        /// 2^30 bytes. Sizes strictly above this are shown in gigabytes, for example 500107862016
        /// bytes / 1073741824 = 465.76 GB.
        /// </summary>
        private const ulong memorySize1gb = 1073741824UL; // 1 Gbyte = 1024 Mbyte
        /// <summary>
        /// 2^20 bytes, the divisor for sizes up to and including 1 GB, so exactly 1073741824 bytes
        /// shows as 1024.00 MB.
        /// </summary>
        private const ulong memorySize1mb = 1048576UL;

        /// <summary>
        /// Display name taken from the localized resources; the same resource string is used as the
        /// group title in Create.
        /// </summary>
        public override string Name { get; protected set; } = Resources.ReportGroupStorageGroupName;

        /// <summary>
        /// The writer is handed to the base class, and Create reaches it through the inherited
        /// report member.
        /// </summary>
        public ReportGroupStorage(ReportWriter report) : base(report)
        {
        }

        /// <summary>
        /// Creates the report group
        /// </summary>
        public override void Create()
        {
            // Records whether AddNewGroup has been called yet. The first written drive must open
            // the group, every later drive only adds a category, and CloseGroup depends on this
            // flag.
            bool groupCreated = false;

            // Only drives whose interfaceType is SCSI or IDE are listed; drives with any other
            // interface type never appear in the report. The searcher and the returned collection
            // are both disposed when enumeration ends.
            using (var searcher = new ManagementObjectSearcher(new SelectQuery("SELECT * FROM Win32_DiskDrive WHERE interfaceType='SCSI' OR interfaceType='IDE'")))
            using (var drives = searcher.Get())
            {
                foreach (ManagementObject wmiHd in drives)
                {
                    // The WMI DeviceID is trimmed and passed to the Nvme helper. Convert.ToString
                    // turns a missing property into an empty string instead of null.
                    Nvme nvmeHd = new Nvme(Convert.ToString(wmiHd["DeviceID"], CultureInfo.CurrentCulture).Trim());

                    bool isNvme = false;
                    // Any exception from the NVMe probe leaves isNvme false, so a drive that
                    // cannot be probed is reported through the WMI and Smart path below instead of
                    // aborting the report.
                    try
                    {
                        isNvme = nvmeHd.IsNvme();
                    }
                    catch (Exception)
                    {
                    }

                    if (true == isNvme)
                    {
                        string modelNumber = string.Empty;
                        try
                        {
                            // NVMe identity data is preferred; if the query throws, the WMI Model
                            // property is used, so the category title is still filled.
                            modelNumber = nvmeHd.GetModelNumber();
                        }
                        catch (Exception)
                        {
                            modelNumber = Convert.ToString(wmiHd["Model"], CultureInfo.CurrentCulture).Trim();
                        }

                        // The first drive found opens the report group, every later drive adds a
                        // category to it; CloseGroup below closes the group only when one was
                        // opened.
                        if (false == groupCreated)
                        {
                            report.AddNewGroup(Resources.ReportGroupStorageGroupName, Resources.ReportGroupStorageGroupDescription, modelNumber, Resources.ReportGroupStorageSubcategoryStorageInfo);
                            groupCreated = true;
                        }
                        else
                        {
                            report.AddNewCategory(modelNumber, Resources.ReportGroupStorageSubcategoryStorageInfo);
                        }

                        // Serial Number
                        string serialNumber = string.Empty;
                        // Same fallback pattern as the model: NVMe data first, then the WMI
                        // SerialNumber property.
                        try
                        {
                            serialNumber = nvmeHd.GetSerialNumber();
                        }
                        catch (Exception)
                        {
                            serialNumber = Convert.ToString(wmiHd["SerialNumber"], CultureInfo.CurrentCulture).Trim();
                        }
                        report.OpenNewItem(Resources.ReportGroupStorageItemSerialNumberName, null);
                        report.WriteItemResult(serialNumber, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();

                        // firmware
                        string firmwareVersion = string.Empty;
                        // Firmware follows the same fallback, using the WMI FirmwareRevision
                        // property when the NVMe query fails.
                        try
                        {
                            firmwareVersion = nvmeHd.GetFirmwareVersion();
                        }
                        catch (Exception)
                        {
                            firmwareVersion = Convert.ToString(wmiHd["FirmwareRevision"], CultureInfo.CurrentCulture).Trim();
                        }
                        report.OpenNewItem(Resources.ReportGroupStorageItemFirmwareVersionName, null);
                        report.WriteItemResult(firmwareVersion, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();

                        // format
                        ulong deviceSize;
                        // Declared outside the following try blocks so they stay in scope after
                        // them; each is assigned inside a try whose catch ends the iteration, so
                        // they are always set when read.
                        Nvme.SmartErrorFlags nvmeFlags;
                        List<Nvme.SmartAttribute> nvmeAttributes;

                        // The Size item is opened before the conversion, so if reading or
                        // formatting the size throws, the catch writes the exception message as a
                        // Failed result into that same open item and closes it.
                        try
                        {
                            report.OpenNewItem(Resources.ReportGroupStorageItemSizeName, null);
                            // Convert.ToUInt64 yields 0 for a missing property, which lands in the
                            // megabyte branch and prints 0.00.
                            deviceSize = Convert.ToUInt64(wmiHd["Size"], CultureInfo.CurrentCulture);
                            if (deviceSize > memorySize1gb)
                            {
                                // The division is done in float and printed with two decimals in
                                // the current culture, so the decimal separator follows the
                                // machine locale.
                                report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0:F2}", deviceSize / (float)memorySize1gb), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                            }
                            else
                            {
                                report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0:F2}", deviceSize / (float)memorySize1mb), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);
                            }

                            report.CloseItem();
                        }
                        catch (Exception e)
                        {
                            report.WriteItemResult(e.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                            report.CloseItem();
                        }

                        // The SMART subcategory is added before any SMART read, so even an error
                        // result below is grouped under it.
                        report.AddNewSubCategory(Resources.ReportGroupStorageSubcategorySmart);

                        // check for S.M.A.R.T. errors
                        try
                        {
                            // On failure the error message is written under the SMART attributes
                            // item name and continue skips the remaining flags and the attribute
                            // table for this drive; later drives are still processed.
                            nvmeFlags = nvmeHd.GetSmartErrorFlags();
                        }
                        catch (Exception e)
                        {
                            report.OpenNewItem(Resources.ReportGroupStorageItemSmartAttributesName, null);
                            report.WriteItemResult(e.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                            report.CloseItem();
                            continue;
                        }

                        // Each of the following critical-warning flags becomes a Yes/No item; Yes
                        // carries SensorAlarm so the report marks it, No carries no error.
                        report.OpenNewItem(Resources.ReportGroupStorageItemAvailableSpaceLowName, null);
                        if (true == nvmeFlags.AvailableSpaceLow)
                        {
                            report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
                        }
                        else
                        {
                            report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
                        }
                        report.CloseItem();

                        report.OpenNewItem(Resources.ReportGroupStorageItemTempAlarmName, null);
                        if (true == nvmeFlags.TemperatureThreshold)
                        {
                            report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
                        }
                        else
                        {
                            report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
                        }
                        report.CloseItem();

                        report.OpenNewItem(Resources.ReportGroupStorageItemReliabilityDegradedName, null);
                        if (true == nvmeFlags.ReliabilityDegraded)
                        {
                            report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
                        }
                        else
                        {
                            report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
                        }
                        report.CloseItem();

                        report.OpenNewItem(Resources.ReportGroupStorageItemReadOnlyModeName, null);
                        if (true == nvmeFlags.ReadOnly)
                        {
                            report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
                        }
                        else
                        {
                            report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
                        }
                        report.CloseItem();

                        report.OpenNewItem(Resources.ReportGroupStorageItemVolatileMemoryBackupDeviceFailedName, null);
                        if (true == nvmeFlags.VolatileMemoryBackupDeviceFailed)
                        {
                            report.WriteItemResult(Resources.Yes, ReportWriter.ErrorValue.SensorAlarm, ReportWriter.ItemFormat.YesNo);
                        }
                        else
                        {
                            report.WriteItemResult(Resources.No, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.YesNo);
                        }
                        report.CloseItem();

                        report.OpenNewItem(Resources.ReportGroupStorageItemSmartAttributesName, null);
                        try
                        {
                            // The result is cast to List; if GetSmartValues throws, or returns
                            // something that is not a List, the exception is caught and written
                            // into the already open attributes item.
                            nvmeAttributes = (List<Nvme.SmartAttribute>)nvmeHd.GetSmartValues();
                        }
                        catch (Exception e)
                        {
                            report.WriteItemResult(e.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                            report.CloseItem();
                            continue;
                        }

                        // Create the output
                        if (nvmeAttributes.Any())
                        {
                            StringBuilder output = new StringBuilder();
                            // Fixed-width table header: ID right-aligned in 3 characters, name
                            // left-aligned in 40, data right-aligned in 21. The row format below
                            // uses the same widths so the columns line up in RawData output.
                            output.AppendLine($"{"ID",3} {"Attribute Name",-40} {"Data",21}");

                            foreach (Nvme.SmartAttribute attribute in nvmeAttributes)
                            {
                                output.AppendLine($"{attribute.Id,3} {attribute.Name,-40} {attribute.RawData,21}");
                            }

                            // The alarm level of the whole table comes from the SmartError flag
                            // read earlier, not from the individual rows.
                            report.WriteItemResult(output.ToString(), nvmeFlags.SmartError ? ReportWriter.ErrorValue.SensorAlarm : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
                        }
                        else
                        {
                            // An empty attribute list is written as Not Available with no error
                            // rather than as an empty table.
                            report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        }
                        report.CloseItem();
                        
                    }
                    else
                    {
                        // Non-NVMe drives use the WMI Model property directly as the category
                        // title, with no fallback source.
                        if (false == groupCreated)
                        {
                            report.AddNewGroup(Resources.ReportGroupStorageGroupName, Resources.ReportGroupStorageGroupDescription, Convert.ToString(wmiHd["Model"], CultureInfo.CurrentCulture).Trim(), Resources.ReportGroupStorageSubcategoryStorageInfo);
                            groupCreated = true;
                        }
                        else
                        {
                            report.AddNewCategory(Convert.ToString(wmiHd["Model"], CultureInfo.CurrentCulture).Trim(), Resources.ReportGroupStorageSubcategoryStorageInfo);
                        }

                        // Serial Number
                        report.OpenNewItem(Resources.ReportGroupStorageItemSerialNumberName, null);
                        // Serial number and firmware come straight from WMI here; there is no
                        // alternative source for these drives.
                        report.WriteItemResult(Convert.ToString(wmiHd["SerialNumber"], CultureInfo.CurrentCulture).Trim(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();

                        // firmware
                        report.OpenNewItem(Resources.ReportGroupStorageItemFirmwareVersionName, null);
                        report.WriteItemResult(Convert.ToString(wmiHd["FirmwareRevision"], CultureInfo.CurrentCulture).Trim(), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        report.CloseItem();


                        // format
                        report.OpenNewItem(Resources.ReportGroupStorageItemSizeName, null);
                        // Same size rule as the NVMe branch: above 2^30 bytes in GB, otherwise in
                        // MB.
                        var deviceSize = Convert.ToUInt64(wmiHd["Size"], CultureInfo.CurrentCulture);
                        if (deviceSize > memorySize1gb)
                        {
                            report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0:F2}", deviceSize / (float)memorySize1gb), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.GigaByte);
                        }
                        else
                        {
                            report.WriteItemResult(string.Format(CultureInfo.CurrentCulture, "{0:F2}", deviceSize / (float)memorySize1mb), ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.MegaByte);
                        }

                        report.CloseItem();

                        // Get S.M.A.R.T. values
                        Smart device = new Smart(Convert.ToString(wmiHd["DeviceID"], CultureInfo.CurrentCulture).Trim(), Convert.ToString(wmiHd["PNPDeviceID"], CultureInfo.CurrentCulture).Trim());


                        // get predict failure status       
                        bool? predictedFailure;
                        try { 
                            // A thrown exception is written under the SMART attributes item name
                            // and ends this drive; a null result is not an error and is written as
                            // Not Available below.
                            predictedFailure = device.GetPredictFailureStatus();
                        }
                        catch (Exception e)
                        {
                            report.OpenNewItem(Resources.ReportGroupStorageItemSmartAttributesName, null);
                            report.WriteItemResult(e.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                            report.CloseItem();
                            continue;
                        }

                        report.OpenNewItem(Resources.ReportGroupStorageItemPredictFailureStatusName, null);
                        if (predictedFailure.HasValue)
                        {
                            // true means failure is predicted: the error text is written with
                            // SensorAlarm; false writes the OK text with no error.
                            report.WriteItemResult(predictedFailure.Value ? Resources.ReportGroupStorageItemPredictFailureStatusError : Resources.ReportGroupStorageItemPredictFailureStatusOk, predictedFailure.Value ? ReportWriter.ErrorValue.SensorAlarm : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        }
                        else
                        {
                            report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        }
                        report.CloseItem();

                        // get SMART attribute status
                        string note = device.ThresholdAvailable ? null : Resources.ReportGroupStorageThresholdsAdminRightsRequired;
                        // When thresholds could not be read, the item carries a note saying
                        // administrator rights are required; with thresholds available the note is
                        // null.
                        report.OpenNewItem(Resources.ReportGroupStorageItemSmartAttributesName, note);
                        List<Smart.SmartAttribute> attrValues;
                        try { 
                            attrValues = (List<Smart.SmartAttribute>)device.GetSmartValues();
                        }
                        catch (Exception e)
                        {
                            report.WriteItemResult(e.Message, ReportWriter.ErrorValue.Failed, ReportWriter.ItemFormat.String);
                            report.CloseItem();
                            continue;
                        }

                        // Create the output
                        if (attrValues.Any())
                        {
                            StringBuilder output = new StringBuilder();
                            // Header widths 3, 7, 5, 9, 11 and 6 match the row formats below,
                            // keeping the table aligned whether or not thresholds are shown.
                            output.AppendLine($"{"ID",3} {"Current",7} {"Worst",5} {"Threshold",9} {"Data",11} {"Status",6}");

                            foreach (Smart.SmartAttribute attribute in attrValues)
                            {
                                // Checked for every row. Without thresholds the Threshold and
                                // Status columns show "---", because IsOk has no threshold to be
                                // compared with.
                                if (device.ThresholdAvailable)
                                {
                                    output.AppendLine($"{attribute.Id,3} {attribute.Current,7} {attribute.Worst,5} {attribute.Threshold,9} {attribute.RawData,11} {(attribute.IsOk ? "OK" : "Error"),6}");
                                }
                                else
                                {
                                    output.AppendLine($"{attribute.Id,3} {attribute.Current,7} {attribute.Worst,5} {"---",9} {attribute.RawData,11} {"---",6}");
                                }
                            }

                            // The table's alarm level comes from GetSmartError, not from the
                            // per-row Status column.
                            report.WriteItemResult(output.ToString(), device.GetSmartError() ? ReportWriter.ErrorValue.SensorAlarm : ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.RawData);
                        }
                        else
                        {
                            // An empty attribute list is written as Not Available with no error,
                            // matching the NVMe branch.
                            report.WriteItemResult(Resources.NotAvailable, ReportWriter.ErrorValue.No, ReportWriter.ItemFormat.String);
                        }
                        report.CloseItem();
                    }                  
                }
            }

            // Only a drive that matched the query opens the group; with none there is nothing to
            // close.
            if (true == groupCreated)
            {
                // Closes the group opened by the first drive; when the query returned no drives
                // nothing was opened, and the section is left out of the report.
                report.CloseGroup();
            }
        }

        private class SmartAttribute
        {
            public byte Id { get; set; }
            public byte Current { get; set; }
            public byte Worst { get; set; }
            public byte Threshold { get; set; }
            public int RawData { get; set; }
            public bool IsOk { get; set; }
        }
    }
}
