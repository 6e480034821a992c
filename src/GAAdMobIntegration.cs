/*
 * Declares an empty class with no members.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class GAAdMobIntegration
{
}
