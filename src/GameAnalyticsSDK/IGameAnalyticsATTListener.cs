/*
 * Callbacks for each App Tracking Transparency authorization outcome: not determined, restricted,
 * denied or authorized.
 */
namespace GameAnalyticsSDK
{
    public interface IGameAnalyticsATTListener
    {
        void GameAnalyticsATTListenerNotDetermined();
        void GameAnalyticsATTListenerRestricted();
        void GameAnalyticsATTListenerDenied();
        void GameAnalyticsATTListenerAuthorized();
    }
}
