/*
 * Voltage sources numbered 0 to 8. Only Battery, UpsBattery, VoltageIn and CpuPower, at 3, 6, 7
 * and 8, are not obsolete.
 */
using System;

namespace VALVINOR.Adi.Interop
{
    public enum VoltageValue
    {
        [Obsolete("This value is no longer supported.")]
        Cpu = 0,
        [Obsolete("This value is no longer supported.")]
        DC = 1,
        [Obsolete("This value is no longer supported.")]
        Standby = 2,
        Battery = 3,
        [Obsolete("This value is no longer supported.")]
        Cpu2 = 4,
        [Obsolete("This value is no longer supported.")]
        DC2 = 5,
        UpsBattery = 6,
        VoltageIn = 7,
        CpuPower = 8,
    }
}
