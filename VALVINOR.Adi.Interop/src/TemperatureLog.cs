using System;
using System.Runtime.InteropServices;

namespace VALVINOR.Adi.Interop
{
    /// <summary>
    /// Pack = 1 and sequential layout keep the min log directly followed by the max log with no
    /// padding, matching the layout read from hardware.
    /// </summary>
    [CLSCompliant(false)]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TemperatureLog
    {
        /// <summary>
        /// Min temperature log
        /// </summary>
        public TemperatureLogValues min;

        /// <summary>
        /// Max temperature log
        /// </summary>
        public TemperatureLogValues max;
    }
}
