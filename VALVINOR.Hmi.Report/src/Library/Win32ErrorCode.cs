namespace VALVINOR.Hmi.Report.Library
{
    /// <summary>
    /// Win32 error codes that the driver library leaves as its last error.
    /// </summary>
    internal enum Win32ErrorCode
    {
        /// <summary>ERROR_NOT_SUPPORTED.</summary>
        AdiNotSupported = 50,

        /// <summary>ERROR_INVALID_PARAMETER.</summary>
        AdiInvalidParameter = 87
    }
}
