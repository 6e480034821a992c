/*
 * Progression event states for analytics: start, complete or fail, after an Undefined zero.
 */
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }
}
