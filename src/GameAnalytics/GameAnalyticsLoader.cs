/*
 * Creates a GameObject named "Game Analytics" that carries the SDK's special-events component and
 * its main GameAnalytics component.
 */
using MiteZa.AnalyticsModule;
using UnityEngine;

namespace GameAnalytics
{
    public class GameAnalyticsLoader : AnalyticsLoader
    {
        public override void Load()
        {
            var entityGo = new GameObject("Game Analytics");
            entityGo.AddComponent<GameAnalyticsSDK.Events.GA_SpecialEvents>();
            entityGo.AddComponent<GameAnalyticsSDK.GameAnalytics>();
        }
    }
}
