/*
 * Names temperature sensors with explicit, contiguous values 0 through 40. 24 of the 41 members
 * are marked obsolete but keep their numbers, so supported members such as Panel at 5 or Link1 at
 * 35 stay fixed. Referencing an obsolete member gives a compiler warning.
 */
using System;

namespace VALVINOR.Adi.Interop
{
    public enum TemperatureValue
    {
        /// <summary>
        /// Internal CPU temperature
        /// </summary>
        CpuInternal = 0,
        [Obsolete("This value is no longer supported.")]
        BoardIO = 1,
        [Obsolete("This value is no longer supported.")]
        PowerSupply = 2,
        /// <summary>
        /// Drive1 temperature sensor
        /// </summary>
        Drive1 = 3,
        /// <summary>
        /// Drive2 temperature sensor
        /// </summary>
        Drive2 = 4,
        /// <summary>
        /// Panel temperature sensor
        /// </summary>
        Panel = 5,
        [Obsolete("This value is no longer supported.")]
        CpuBoard = 6,
        /// <summary>
        /// UpsBattery sits at 7 between obsolete members; its explicit value fixes its number, not
        /// its position.
        /// </summary>
        UpsBattery = 7,
        [Obsolete("This value is no longer supported.")]
        BoardPower = 8,
        [Obsolete("This value is no longer supported.")]
        BoardEth2 = 9,
        [Obsolete("This value is no longer supported.")]
        Eth2 = 10,
        [Obsolete("This value is no longer supported.")]
        BoardIn = 11,
        [Obsolete("This value is no longer supported.")]
        BoardOut = 12,
        [Obsolete("This value is no longer supported.")]
        BoardCenter = 13,
        [Obsolete("This value is no longer supported.")]
        IfSlot = 14,
        /// <summary>
        /// Cpu1 to Cpu4 and Sys1 to Sys4 take the consecutive values 15 to 22. Member n of either
        /// group is the group's first value plus n-1; for example, Cpu3 is 15 + 2 = 17.
        /// </summary>
        Cpu1 = 15,
        Cpu2 = 16,
        Cpu3 = 17,
        Cpu4 = 18,
        Sys1 = 19,
        Sys2 = 20,
        Sys3 = 21,
        Sys4 = 22,
        [Obsolete("This value is no longer supported.")]
        Mod21 = 23,
        [Obsolete("This value is no longer supported.")]
        Mod22 = 24,
        [Obsolete("This value is no longer supported.")]
        Mod23 = 25,
        [Obsolete("This value is no longer supported.")]
        Mod24 = 26,
        [Obsolete("This value is no longer supported.")]
        If1 = 27,
        [Obsolete("This value is no longer supported.")]
        If2 = 28,
        [Obsolete("This value is no longer supported.")]
        If3 = 29,
        [Obsolete("This value is no longer supported.")]
        If4 = 30,
        [Obsolete("This value is no longer supported.")]
        Io1 = 31,
        [Obsolete("This value is no longer supported.")]
        Io2 = 32,
        [Obsolete("This value is no longer supported.")]
        Io3 = 33,
        [Obsolete("This value is no longer supported.")]
        Io4 = 34,
        /// <summary>
        /// Link module temperature A (Only low link module present)
        /// </summary>
        Link1 = 35,
        /// <summary>
        /// Link module temperature B
        /// </summary>
        Link2 = 36,
        /// <summary>
        /// Link module temperature center board
        /// </summary>
        Link3 = 37,
        /// <summary>
        /// panel link module temperature
        /// </summary>
        Link4 = 38,
        /// <summary>
        /// These two obsolete members follow the Link group and end the range at 40.
        /// </summary>
        [Obsolete("This value is no longer supported.")]
        Mem1 = 39,
        [Obsolete("This value is no longer supported.")]
        Mem2 = 40,
    }
}
