/*
 * Bit flags for Ups status, where several may be set at once; bits 2048 through 16384 are unused.
 */
using System;

namespace VALVINOR.Adi.Interop
{
    [Flags]
    public enum UpsStatus
    {
        /// <summary>
        /// Unknown is zero, so it means no bit is set, and HasFlag(Unknown) is always true.
        /// </summary>
        Unknown = 0,
        PowerOk = 1,
        BatterySettingsFailure = 2,
        OnBattery = 4,
        LowBatteryLevel = 8,
        BatteryPolarityReversed = 16,
        BatteryFailure = 32,
        [Obsolete("This value is no longer supported.")]
        BatteryLifetimeReached = 64,
        ShutdownActive = 128,
        OverCurrent = 256,
        FactorySettingsFailure = 512,
        UserSettingsFailure = 1024,
        BatteryTemperatureExceeded = 32768,
    }
}
