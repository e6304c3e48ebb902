/*
 * Reads SMART data for one disk, through WMI when the process has administrator rights and
 * otherwise through a storage IOCTL sent via Driver. Both routes fill the same cache: a
 * predict-failure state, a list of attributes with current, worst, raw and threshold values, and a
 * summary error flag. Each public getter calls ReadSmartValues only while the attribute list is
 * null or empty. One instance therefore normally reads once and then answers from memory, and a
 * new instance is needed for fresh data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace VALVINOR.Adi.Service
{
    internal class Smart
    {
        /// <summary>
        /// Reply buffer of the predict-failure IOCTL: PredictFailure is followed by the 512-byte
        /// attribute block, and a nonzero PredictFailure is read as a predicted failure.
        /// </summary>
        private struct STORAGE_PREDICT_FAILURE_DEVICE_ATTRIBUTES
        {
            public uint PredictFailure;
            public ST_DEVICE_ATTRIBUTES DeviceAttributes;
        };

        /// <summary>
        /// One packed 12-byte table entry: 1 ID byte, 2 flag bytes, the current value, the worst
        /// value, 4 raw bytes and 3 reserved bytes. The WMI path reads the same layout by hand
        /// using byte offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ST_ATTRIBUTE_ENTRY
        {
            public byte attributeId;
            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public byte[] statusFlags;

            public byte attributeValue;
            public byte worst;
            public uint raw;
            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public byte[] reserved;
        }

        /// <summary>
        /// Packed to 512 bytes: 2 + 30 × 12 + 6 + 2 + 16 + 125 + 1. The 2-byte revision is why the
        /// attribute table starts at byte 2.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ST_DEVICE_ATTRIBUTES
        {
            public ushort revision;
            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)] public ST_ATTRIBUTE_ENTRY[] attributes;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] public byte[] reserved0;
            
            public ushort smartCapability;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] reserved1;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 125)] public byte[] vendorSpecific;
            
            public byte checksum;
        }

        /// <summary>
        /// Threshold and IsOk carry real values only on the WMI path; the IOCTL path sets Threshold
        /// to 0 and IsOk to true.
        /// </summary>
        internal class SmartAttribute
        {
            public byte Id { get; set; }
            public byte Current { get; set; }
            public byte Worst { get; set; }
            public byte Threshold { get; set; }
            public uint RawData { get; set; }
            public bool IsOk { get; set; }
        }

        /// <summary>
        /// Evaluated on every access, so ReadSmartValues picks its route from the process's rights
        /// at the time of each read.
        /// </summary>
        private static bool IsAdministrator
        {
            get
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        private readonly string driverName;
        private readonly string pnpDeviceId;
        private IList<SmartAttribute> attributes;
        private bool? predictFailureState;
        private bool smartError;
        /// <summary>
        /// Control code for the predict-failure request, computed once per instance by Driver.
        /// </summary>
        private readonly uint ioctlStoragePredictFailure = Driver.GenerateIoControlCode(45, 1088, Driver.Method.Buffered, Driver.IoctlAccess.Any);

        public Smart(string driverName, string pnpDeviceId)
        {
            this.driverName = driverName;
            // Lowercased once here so the substring checks against the lowercased WMI InstanceName
            // values compare like with like.
            this.pnpDeviceId = pnpDeviceId.ToLower(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Returns the cached list, reading it first if needed. The result stays null when the WMI
        /// data query reports NotSupported or when no read has produced a list. It is empty when no
        /// matching WMI entry was found. In any of these cases the next call reads again.
        /// </summary>
        public IEnumerable<SmartAttribute> GetSmartValues()
        {
            if (attributes == null || attributes.Any() == false)
            {
                // No values read yet
                ReadSmartValues();
            }

            return attributes;
        }

        /// <summary>
        /// Same lazy read as GetSmartValues; the result is true when at least one WMI attribute is
        /// below its threshold.
        /// </summary>
        public bool GetSmartError()
        {
            if (attributes == null || attributes.Any() == false)
            {
                // No values read yet
                ReadSmartValues();
            }

            return smartError;
        }

        /// <summary>
        /// Null when no status entry matches the drive or the status query is not supported. The
        /// re-read depends on the attribute list, so once a non-empty list is cached this value is
        /// not refreshed.
        /// </summary>
        public bool? GetPredictFailureStatus()
        {
            if (attributes == null || attributes.Any() == false)
            {
                // No values read yet
                ReadSmartValues();
            }

            return predictFailureState;
        }

        /// <summary>
        /// Thresholds are read only on the WMI path, which requires administrator rights.
        /// </summary>
        public bool ThresholdAvailable
        {
            get { return IsAdministrator; }
        }

        private void ReadSmartValues()
        {
            if (IsAdministrator)
            {
                // Entries of all three classes are matched to this drive by finding the lowercased
                // PnP device ID inside their InstanceName.
                using (ManagementObjectSearcher mos = new ManagementObjectSearcher(new ManagementScope(@"\root\wmi"), new SelectQuery("MSStorageDriver_FailurePredictData")))
                {
                    // All three queries run up front on the same searcher; each Get call uses the
                    // query set at that moment, so the order of Query assignments decides which
                    // class each enumerator walks. Collections and enumerators are disposed when
                    // this block is left.
                    using ManagementObjectCollection dataCollection = mos.Get();
                    using ManagementObjectCollection.ManagementObjectEnumerator dataEnumerator = dataCollection.GetEnumerator();
                    mos.Query = new SelectQuery("MSStorageDriver_FailurePredictThresholds");
                    using ManagementObjectCollection thresholdsCollection = mos.Get();
                    using ManagementObjectCollection.ManagementObjectEnumerator thresholdsEnumerator = thresholdsCollection.GetEnumerator();
                    mos.Query = new SelectQuery("MSStorageDriver_FailurePredictStatus");
                    using ManagementObjectCollection statusCollection = mos.Get();
                    using ManagementObjectCollection.ManagementObjectEnumerator statusEnumerator = statusCollection.GetEnumerator();

                    // Reset puts the enumerator before the first element. The loop keeps the
                    // variable only for a matching entry and clears it otherwise, so after the
                    // loop it is null unless a match was found.
                    statusEnumerator.Reset();
                    ManagementObject predictFailureStatus = null;
                    try
                    {
                        while (statusEnumerator.MoveNext())
                        {
                            predictFailureStatus = statusEnumerator.Current as ManagementObject;
                            if (Convert.ToString(predictFailureStatus["InstanceName"], CultureInfo.CurrentCulture).ToLower(CultureInfo.CurrentCulture).Contains(this.pnpDeviceId))
                            {
                                break;
                            }
                            predictFailureStatus = null;
                        }

                        if (predictFailureStatus == null)
                        {
                            predictFailureState = null;
                        }
                        else
                        {
                            predictFailureState = Convert.ToBoolean(predictFailureStatus["PredictFailure"], CultureInfo.CurrentCulture);
                        }

                    }
                    catch (ManagementException me)
                    {
                        // NotSupported leaves the state unknown and reading continues; any other
                        // WMI error propagates to the caller.
                        if (me.ErrorCode == ManagementStatus.NotSupported)
                        {
                            predictFailureState = null;
                        }
                        else
                        {
                            throw;
                        }
                    }

                    dataEnumerator.Reset();
                    ManagementObject predictFailureData = null;
                    try
                    {
                        while (dataEnumerator.MoveNext())
                        {
                            predictFailureData = dataEnumerator.Current as ManagementObject;
                            if (Convert.ToString(predictFailureData["InstanceName"], CultureInfo.CurrentCulture).ToLower(CultureInfo.CurrentCulture).Contains(this.pnpDeviceId))
                            {
                                break;
                            }
                            predictFailureData = null;
                        }
                    }
                    catch (ManagementException me)
                    {
                        // Without the data class there is nothing to report, so the list becomes
                        // null and the method ends; predictFailureState keeps what the status step
                        // set.
                        if (me.ErrorCode == ManagementStatus.NotSupported)
                        {
                            attributes = null;
                            return;
                        }
                        else
                        {
                            throw;
                        }
                    }

                    thresholdsEnumerator.Reset();
                    ManagementObject predictFailureThresholds = null;
                    // This loop has no NotSupported handling, so any WMI error here reaches the
                    // caller.
                    while (thresholdsEnumerator.MoveNext())
                    {
                        predictFailureThresholds = thresholdsEnumerator.Current as ManagementObject;
                        if (Convert.ToString(predictFailureThresholds["InstanceName"], CultureInfo.CurrentCulture).ToLower(CultureInfo.CurrentCulture).Contains(this.pnpDeviceId))
                        {
                            break;
                        }
                        predictFailureThresholds = null;
                    }

                    // The list and the error flag are reset even when nothing matches, which
                    // leaves an empty list and no error.
                    attributes = new List<SmartAttribute>();
                    smartError = false;
                    if (predictFailureData != null && predictFailureThresholds != null)
                    {
                        Byte[] vendorSpecific = (Byte[])(predictFailureData["VendorSpecific"]); // SMART values
                        Byte[] thresholds = (Byte[])(predictFailureThresholds["VendorSpecific"]); // SMART thresholds
                        // Reads at most 30 entries of 12 bytes each. A 512-byte array gives 30
                        // entries, and a 240-byte array gives 240 / 12 = 20.
                        for (int entry = 0; entry < (vendorSpecific.Length > 360 ? 30 : vendorSpecific.Length / 12); entry++)
                        {
                            // Offsets include the 2-byte revision prefix. For entry 1 the offset
                            // is 12, so the ID is byte 14, the current value byte 17, the worst
                            // value byte 18 and the raw value bytes 19 to 22. The threshold comes
                            // from byte offset + 3 of the thresholds array.
                            int offset = entry * 12;
                            // Leave out entry not used
                            if (vendorSpecific[offset + 2] != 0x00)
                            {
                                // RawData takes the four bytes starting at offset + 7 in the
                                // machine's byte order.
                                SmartAttribute smartAttribute = new SmartAttribute
                                {
                                    Id = vendorSpecific[offset + 2],
                                    Current = vendorSpecific[offset + 5],
                                    Worst = vendorSpecific[offset + 6],
                                    RawData = BitConverter.ToUInt32(vendorSpecific, offset + 7),
                                    Threshold = thresholds[offset + 3]
                                };
                                // An attribute is healthy while its current value is at or above
                                // its threshold. For example, current 100 with threshold 36
                                // passes, while current 30 fails. A threshold of 0 never fails.
                                smartAttribute.IsOk = smartAttribute.Current >= smartAttribute.Threshold;
                                if (!smartAttribute.IsOk)
                                {
                                    smartError = true;
                                }
                                attributes.Add(smartAttribute);
                            }
                        }
                    }
                }
            }
            else
            { 
                // Thresholds can only read with admin privileges. Switch to IOCTL.
                Driver driver = new Driver(driverName);
                // If the device can't be opened, the method returns without changing earlier
                // values, so on a first read the list stays null.
                if (!driver.Open())
                {
                    return;
                }

                try
                {
                    
                    // A failed read returns without touching the cached values.
                    if (!driver.Read(ioctlStoragePredictFailure, out STORAGE_PREDICT_FAILURE_DEVICE_ATTRIBUTES fdAttributes))
                    {
                        return;
                    }

                    predictFailureState = (fdAttributes.PredictFailure != 0);

                    attributes = new List<SmartAttribute>();
                    smartError = false;
                    foreach (ST_ATTRIBUTE_ENTRY entry in fdAttributes.DeviceAttributes.attributes)
                    {
                        if (entry.attributeId != 0)
                        {
                            // No thresholds are available here, so every attribute is reported
                            // healthy with Threshold 0 and smartError stays false.
                            attributes.Add(new SmartAttribute { Id = entry.attributeId, Current = entry.attributeValue, RawData = entry.raw, Threshold = 0, IsOk = true, Worst = entry.worst });
                        }
                    }

                    // Sorted by attribute ID here, while the WMI path keeps the table order.
                    attributes = attributes.OrderBy(x => x.Id).ToList();
                }
                finally
                { 
                    // Close is in finally so it runs even if the read or the list building throws.
                    driver.Close();
                }
            }
        }
    }
}
