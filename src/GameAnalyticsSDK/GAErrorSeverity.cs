/*
 * Severity levels for analytics error events, Debug up to Critical, after an Undefined zero.
 */
namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Undefined,
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }
}
