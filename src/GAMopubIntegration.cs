/*
 * Its ListenForImpressions has an empty body, so the given callback is never called.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;

public class GAMopubIntegration
{
    public static void ListenForImpressions(Action<string> callback)
    {
        
    }
}
