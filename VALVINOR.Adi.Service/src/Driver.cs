using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace VALVINOR.Adi.Service
{
    /// <summary>
    /// A device handle (for example \\.\PHYSICALDRIVE0) for DeviceIoControl calls. The handle is
    /// opened without read or write access, which is enough for IOCTLs with any-access rights and
    /// needs no administrator rights.
    /// </summary>
    internal class Driver
    {
        public enum Method : uint
        {
            Buffered = 0
        }

        public enum IoctlAccess : uint
        {
            Any = 0
        }

        private const uint FileShareRead = 0x00000001;
        private const uint FileShareWrite = 0x00000002;
        private const uint OpenExisting = 3;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(SafeFileHandle device, uint ioControlCode, IntPtr inBuffer, int inBufferSize, IntPtr outBuffer, int outBufferSize, out int bytesReturned, IntPtr overlapped);

        private readonly string deviceName;
        private SafeFileHandle handle;

        public Driver(string deviceName)
        {
            this.deviceName = deviceName;
        }

        /// <summary>
        /// The CTL_CODE macro of the Windows headers.
        /// </summary>
        public static uint GenerateIoControlCode(uint deviceType, uint function, Method method, IoctlAccess access)
        {
            return (deviceType << 16) | ((uint)access << 14) | (function << 2) | (uint)method;
        }

        /// <summary>
        /// False when the device cannot be opened; Marshal.GetLastWin32Error then gives the reason.
        /// </summary>
        public bool Open()
        {
            handle = CreateFile(deviceName, 0, FileShareRead | FileShareWrite, IntPtr.Zero, OpenExisting, 0, IntPtr.Zero);
            return !handle.IsInvalid;
        }

        public void Close()
        {
            handle?.Dispose();
        }

        /// <summary>
        /// Sends an IOCTL without input and returns its output as T; false when the call fails.
        /// </summary>
        public bool Read<T>(uint ioControlCode, out T data) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                bool ok = DeviceIoControl(handle, ioControlCode, IntPtr.Zero, 0, buffer, size, out _, IntPtr.Zero);
                data = ok ? (T)Marshal.PtrToStructure(buffer, typeof(T)) : default(T);
                return ok;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Sends an IOCTL whose input and output share one buffer: the buffer holds the query on
        /// the way in and the answer on the way out. False when the call fails.
        /// </summary>
        public bool Query(uint ioControlCode, byte[] buffer)
        {
            GCHandle pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return DeviceIoControl(handle, ioControlCode, pinned.AddrOfPinnedObject(), buffer.Length, pinned.AddrOfPinnedObject(), buffer.Length, out _, IntPtr.Zero);
            }
            finally
            {
                pinned.Free();
            }
        }
    }
}
