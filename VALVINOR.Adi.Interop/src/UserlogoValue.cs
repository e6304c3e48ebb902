/*
 * The enumeration and all three members are obsolete, so any use raises a compiler warning.
 */
using System;

namespace VALVINOR.Adi.Interop
{
    [Obsolete("This enumeration type is no longer supported.")]
    public enum UserlogoValue
    {
        [Obsolete("This value is no longer supported.")]
        Comment = 0,
        [Obsolete("This value is no longer supported.")]
        VesaMode = 1,
        [Obsolete("This value is no longer supported.")]
        Size = 2
    }
}
