using System;
using System.Runtime.InteropServices;

namespace VALVINOR.Adi.Interop
{
    /// <summary>
    /// Pack = 1 puts Temp straight after the two uint fields, giving a 10-byte record; reordering
    /// or retyping fields changes the layout.
    /// </summary>
    [CLSCompliant(false)]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TemperatureLogValues
    {
        /// <summary>
        /// Total hours recorded.
        /// The clock stops when the operating system is halted or the device is powered off.
        /// In addition, the clock may come to a standstill if the power-on operation exceeds approximately 3.5 years.
        /// </summary>
        public uint logHours;

        /// <summary>
        /// Total hours that alarm temperature was exceeded.
        /// The clock stops running when one of the following conditions occurs
        /// : when the Operating System is halted, when the device is powered off, when the temperature falls below the alarm temperature, or when the power-on operation exceeds approximately 3.5 years.
        /// </summary>
        public uint alarmHours;

        /// <summary>
        /// Temperature that was recorded.
        /// </summary>
        public short Temp;
    }
}
