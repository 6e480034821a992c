using GameAnalyticsSDK;
using GameAnalyticsSDK.Setup;
using UnityEngine;

/// <summary>
/// Empty ad-revenue analytics class.
/// </summary>
public class GAAdMobIntegration
{
}
