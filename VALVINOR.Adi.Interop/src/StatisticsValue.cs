/*
 * Numbers a set of counters (cycle counts, hour totals and Hdbt readings) with explicit values 0
 * through 38 and no gaps. Each member carries its own number, so reordering the lines changes
 * nothing, but renumbering a member changes the meaning of any stored integer.
 */
using System;

namespace VALVINOR.Adi.Interop
{
    public enum StatisticsValue
    {
        PowerOnCycles = 0,
        PowerOnHours = 1,
        FanOnHours = 2,
        PanelBacklightOnCycles = 3,
        PanelBacklightOnHours = 4,
        /// <summary>
        /// Obsolete members keep their numbers so that later members don't shift; referencing one
        /// raises a compiler warning.
        /// </summary>
        [Obsolete("This value is no longer supported.")]
        CpuPowerOnCycles = 5,
        [Obsolete("This value is no longer supported.")]
        CpuPowerOnHours = 6,
        IfPowerOnCycles = 7,
        IfPowerOnHours = 8,
        [Obsolete("This value is no longer supported.")]
        IoPowerOnCycles = 9,
        [Obsolete("This value is no longer supported.")]
        IoPowerOnHours = 10,
        BusPowerOnCycles = 11,
        BusPowerOnHours = 12,
        LinkPowerOnCycles = 13,
        LinkPowerOnHours = 14,
        If2PowerOnCycles = 15,
        If2PowerOnHours = 16,
        /// <summary>
        /// FanPowerOnCycles has no matching hours member and FanOnHours has no cycles member, so
        /// cycles and hours don't always come in pairs.
        /// </summary>
        FanPowerOnCycles = 17,
        UpsOnBatteryCycles = 18,
        UpsOnBatteryHours = 19,
        Fan2PowerOnCycles = 20,
        Fan2PowerOnHours = 21,
        PanelPowerOnCycles = 22,
        PanelPowerOnHours = 23,
        ExpPowerOnCycles = 24,
        ExpPowerOnHours = 25,
        HdbtMseA = 26,
        HdbtMseB = 27,
        HdbtMseC = 28,
        HdbtMseD = 29,
        PanelHdbtMseA = 30,
        PanelHdbtMseB = 31,
        PanelHdbtMseC = 32,
        PanelHdbtMseD = 33,
        HdbtMaxErrorA = 34,
        HdbtMaxErrorB = 35,
        HdbtMaxErrorC = 36,
        HdbtMaxErrorD = 37,
        PanelHdbtRetransmissionRate = 38,
    }
}
