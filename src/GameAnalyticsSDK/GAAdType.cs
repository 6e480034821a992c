/*
 * Ad formats for analytics ad events, with Undefined as the zero value.
 */
namespace GameAnalyticsSDK
{
    public enum GAAdType
    {
        Undefined,
        Video,
        RewardedVideo,
        Playable,
        Interstitial,
        OfferWall,
        Banner,
        AppOpen
    }
}
