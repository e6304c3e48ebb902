using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace VALVINOR.Adi.Service
{
    /// <summary>
    /// Reads identity and health of one NVMe drive through IOCTL_STORAGE_QUERY_PROPERTY on its
    /// device (for example \\.\PHYSICALDRIVE0). The identify-controller data and the SMART/health
    /// log are read once and cached for the object's lifetime. A failed open or query throws a
    /// Win32Exception.
    /// </summary>
    internal class Nvme
    {
        /// <summary>
        /// The critical-warning byte of the health log (byte 0); any set bit is a SMART error.
        /// </summary>
        internal class SmartErrorFlags
        {
            public SmartErrorFlags(byte raw)
            {
                Raw = raw;
            }

            public byte Raw { get; }
            public bool AvailableSpaceLow => (Raw & 0x01) != 0;
            public bool TemperatureThreshold => (Raw & 0x02) != 0;
            public bool ReliabilityDegraded => (Raw & 0x04) != 0;
            public bool ReadOnly => (Raw & 0x08) != 0;
            public bool VolatileMemoryBackupDeviceFailed => (Raw & 0x10) != 0;
            public bool SmartError => Raw != 0;
        }

        /// <summary>
        /// One health-log value; Id is its byte offset in the log page.
        /// </summary>
        internal class SmartAttribute
        {
            public byte Id { get; set; }
            public string Name { get; set; }
            public ulong RawData { get; set; }
        }

        // STORAGE_PROPERTY_ID values and the NVMe protocol codes of STORAGE_PROTOCOL_SPECIFIC_DATA
        private const int StorageAdapterProtocolSpecificProperty = 49;
        private const int StorageDeviceProtocolSpecificProperty = 50;
        private const int ProtocolTypeNvme = 3;
        private const int NvmeDataTypeIdentify = 1;
        private const int NvmeDataTypeLogPage = 2;
        private const int IdentifyCnsController = 1;
        private const int LogPageHealthInfo = 2;
        private const int BusTypeNvme = 17;
        // STORAGE_PROPERTY_QUERY up to AdditionalParameters, and STORAGE_PROTOCOL_SPECIFIC_DATA
        private const int QueryHeaderSize = 8;
        private const int ProtocolSpecificDataSize = 40;

        /// <summary>
        /// Byte offset, size and name of each health-log value (NVMe base specification, log page
        /// 02h). The 16-byte counters are read as their low 8 bytes.
        /// </summary>
        private static readonly (int Offset, int Size, string Name)[] healthLogValues =
        {
            (0, 1, "Critical Warning"),
            (1, 2, "Composite Temperature (Kelvin)"),
            (3, 1, "Available Spare (%)"),
            (4, 1, "Available Spare Threshold (%)"),
            (5, 1, "Percentage Used (%)"),
            (32, 16, "Data Units Read (1000 x 512 Bytes)"),
            (48, 16, "Data Units Written (1000 x 512 Bytes)"),
            (64, 16, "Host Read Commands"),
            (80, 16, "Host Write Commands"),
            (96, 16, "Controller Busy Time (Minutes)"),
            (112, 16, "Power Cycles"),
            (128, 16, "Power On Hours"),
            (144, 16, "Unsafe Shutdowns"),
            (160, 16, "Media and Data Integrity Errors"),
            (176, 16, "Error Information Log Entries"),
            (192, 4, "Warning Temperature Time (Minutes)"),
            (196, 4, "Critical Temperature Time (Minutes)"),
        };

        private readonly uint ioctlStorageQueryProperty = Driver.GenerateIoControlCode(45, 1280, Driver.Method.Buffered, Driver.IoctlAccess.Any);
        private readonly string deviceId;
        private byte[] identify;
        private byte[] healthLog;

        public Nvme(string deviceId)
        {
            this.deviceId = deviceId;
        }

        /// <summary>
        /// True when the storage device descriptor names the NVMe bus.
        /// </summary>
        public bool IsNvme()
        {
            // PropertyId StorageDeviceProperty and QueryType PropertyStandardQuery are both 0; the
            // answer is a STORAGE_DEVICE_DESCRIPTOR, whose BusType sits at byte 28.
            byte[] buffer = new byte[1024];
            QueryProperty(buffer);
            return BitConverter.ToInt32(buffer, 28) == BusTypeNvme;
        }

        // Identify controller data: serial number at bytes 4-23, model number at 24-63, firmware
        // revision at 64-71, ASCII padded with spaces.
        public string GetSerialNumber() => IdentifyText(4, 20);
        public string GetModelNumber() => IdentifyText(24, 40);
        public string GetFirmwareVersion() => IdentifyText(64, 8);

        public SmartErrorFlags GetSmartErrorFlags()
        {
            return new SmartErrorFlags(GetHealthLog()[0]);
        }

        public IEnumerable<SmartAttribute> GetSmartValues()
        {
            return ToSmartAttributes(GetHealthLog());
        }

        /// <summary>
        /// Turns the 512-byte health log into attributes; numbers are little-endian.
        /// </summary>
        internal static List<SmartAttribute> ToSmartAttributes(byte[] log)
        {
            return healthLogValues.Select(x => new SmartAttribute
            {
                Id = (byte)x.Offset,
                Name = x.Name,
                RawData = Enumerable.Range(x.Offset, Math.Min(x.Size, 8)).Reverse().Aggregate(0UL, (value, i) => (value << 8) | log[i])
            }).ToList();
        }

        private string IdentifyText(int offset, int length)
        {
            if (identify == null)
            {
                identify = QueryProtocolData(StorageAdapterProtocolSpecificProperty, NvmeDataTypeIdentify, IdentifyCnsController, 4096);
            }

            return Encoding.ASCII.GetString(identify, offset, length).Trim(' ', '\0');
        }

        private byte[] GetHealthLog()
        {
            if (healthLog == null)
            {
                healthLog = QueryProtocolData(StorageDeviceProtocolSpecificProperty, NvmeDataTypeLogPage, LogPageHealthInfo, 512);
            }

            return healthLog;
        }

        /// <summary>
        /// Sends STORAGE_PROPERTY_QUERY with STORAGE_PROTOCOL_SPECIFIC_DATA and returns the data
        /// that follows the STORAGE_PROTOCOL_DATA_DESCRIPTOR of the answer.
        /// </summary>
        private byte[] QueryProtocolData(int propertyId, int dataType, int requestValue, int length)
        {
            byte[] buffer = new byte[QueryHeaderSize + ProtocolSpecificDataSize + length];
            BitConverter.GetBytes(propertyId).CopyTo(buffer, 0);
            BitConverter.GetBytes(ProtocolTypeNvme).CopyTo(buffer, QueryHeaderSize);
            BitConverter.GetBytes(dataType).CopyTo(buffer, QueryHeaderSize + 4);
            BitConverter.GetBytes(requestValue).CopyTo(buffer, QueryHeaderSize + 8);
            BitConverter.GetBytes(ProtocolSpecificDataSize).CopyTo(buffer, QueryHeaderSize + 16);
            BitConverter.GetBytes(length).CopyTo(buffer, QueryHeaderSize + 20);
            QueryProperty(buffer);

            // The answer's Version and Size take the place of PropertyId and QueryType, so its
            // ProtocolDataOffset is at the same place, counted from the protocol data.
            byte[] data = new byte[length];
            Array.Copy(buffer, QueryHeaderSize + BitConverter.ToInt32(buffer, QueryHeaderSize + 16), data, 0, length);
            return data;
        }

        private void QueryProperty(byte[] buffer)
        {
            Driver driver = new Driver(deviceId);
            if (!driver.Open())
            {
                throw new Win32Exception();
            }

            try
            {
                if (!driver.Query(ioctlStorageQueryProperty, buffer))
                {
                    throw new Win32Exception();
                }
            }
            finally
            {
                driver.Close();
            }
        }
    }
}
