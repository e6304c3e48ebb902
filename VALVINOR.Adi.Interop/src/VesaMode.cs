/*
 * Obsolete short-backed codes for display modes; the values do not grow with resolution.
 */
using System;

namespace VALVINOR.Adi.Interop
{
    [Obsolete("These values are no longer supported.")]
    public enum VesaMode : short
    {
        [Obsolete("This value is no longer supported.")]
        None = 0,
        /// <summary>
        /// Numeric order differs from listing order: 320X240 is 289 but 640X480 is 257, so sorting
        /// by value does not sort by resolution.
        /// </summary>
        [Obsolete("This value is no longer supported.")]
        Resolution320X240 = 289,
        [Obsolete("This value is no longer supported.")]
        Resolution640X480 = 257,
        [Obsolete("This value is no longer supported.")]
        Resolution800X600 = 259,
        [Obsolete("This value is no longer supported.")]
        Resolution1024X768 = 261,
        [Obsolete("This value is no longer supported.")]
        Resolution1152X864 = 293,
        [Obsolete("This value is no longer supported.")]
        Resolution1280X1024 = 263,
        [Obsolete("This value is no longer supported.")]
        Resolution1600X1200 = 305
    }
}
