/*
 * Decodes packed 16-bit status words into named flags. Each struct wraps one raw Int16, and each
 * property tests a single bit of it.
 */
using System;
using System.Runtime.InteropServices;

namespace VALVINOR.Adi.Interop
{
    /// <summary>
    /// Sequential layout with Pack = 1 keeps the struct's memory layout exactly that of its single
    /// Int16 field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [CLSCompliant(false)]
    public struct FanState
    {
        internal Int16 data;
        /// <summary>
        /// Masks bit 0. For example, data = 3 sets both Low and Fatal.
        /// </summary>
        public bool Low { get { return (data & 1) > 0; } }
        public bool Fatal { get { return (data & 2) > 0; } }
    }

    public struct TemperatureState
    {
        internal Int16 data;
        public bool Ok { get { return (data & (1 << 0)) > 0; } }
        public bool Fail { get { return (data & (1 << 1)) > 0; } }
        public bool FailValue { get { return (data & (1 << 2)) > 0; } }

        /// <summary>
        /// Bit 3 is not read by any property.
        /// </summary>
        public bool TempLogLow { get { return (data & (1 << 4)) > 0; } }
        public bool TempLogHigh { get { return (data & (1 << 5)) > 0; } }
        public bool TempAlarmLow { get { return (data & (1 << 6)) > 0; } }
        public bool TempAlarmHigh { get { return (data & (1 << 7)) > 0; } }
    }
}
