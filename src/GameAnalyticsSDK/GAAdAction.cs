/*
 * Ad event actions reported to the analytics SDK, with Undefined as the zero value.
 */
namespace GameAnalyticsSDK
{
    public enum GAAdAction
    {
        Undefined,
        Clicked,
        Show,
        FailedShow,
        RewardReceived,
        Request,
        Loaded
    }
}
