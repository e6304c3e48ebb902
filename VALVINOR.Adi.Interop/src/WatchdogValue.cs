/*
 * Two selectors: MinimumTime is 0 and MaximumTime is 1.
 */
namespace VALVINOR.Adi.Interop
{
    public enum WatchdogValue
    {
        MinimumTime = 0,
        MaximumTime = 1,
    }
}
