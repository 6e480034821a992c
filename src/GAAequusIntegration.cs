/*
 * Its ListenForImpressions takes a two-string callback but has an empty body, so the callback is
 * never called.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;

public class GAAequusIntegration
{
    public static void ListenForImpressions(Action<string, string> callback)
    {
    }
}
