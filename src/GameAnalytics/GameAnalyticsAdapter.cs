/*
 * Forwards the analytics module's events to the GameAnalytics SDK. TriggerEvent dispatches on the
 * event's runtime type. Design events go to NewDesignEvent, with or without a value. Progression
 * events pick the SDK overload from how many progression levels are filled in and whether a value
 * is present. Events of any other type match no case and are dropped without a call.
 */
using MiteZa.AnalyticsModule;
using GameAnalyticsSDK;
using System;

namespace GameAnalytics
{
    public class GameAnalyticsAdapter: IAnalyticsAdapter
    {

        public void Initialize()
        {
            GameAnalyticsSDK.GameAnalytics.Initialize();
        }

        public void TriggerEvent(Event argEvent) //available only 6 progression options/events
        {
            switch (argEvent)
            {
                case DesignEvent ev:
                    // Value is nullable, and null selects the SDK overload that takes no value.
                    if (ev.Value == null)
                    {
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(ev.EventId);
                    }
                    else
                    {
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(ev.EventId,
                            ev.Value.Value);
                    }
                    break;
                case ProgressionEvent ev:
                {
                    // The first progression level is required, so a blank or whitespace-only one
                    // throws before anything is sent.
                    if (string.IsNullOrWhiteSpace(ev.progression1))
                    {
                        throw new Exception("First Progression is empty");
                    }

                    if (ev.Value == null)
                    {
                        // The deepest filled level picks the overload. If progression3 is set, the
                        // three-level call is made even when progression2 is blank, and
                        // progression2 is passed as it is.
                        if (!string.IsNullOrWhiteSpace(ev.progression3))
                        {
                            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent((GAProgressionStatus)ev.progressionStatus,
                                ev.progression1, ev.progression2, ev.progression3);
                        }
                        else if (!string.IsNullOrWhiteSpace(ev.progression2))
                        {
                            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent((GAProgressionStatus)ev.progressionStatus,
                                ev.progression1, ev.progression2);
                        }
                        else
                        {
                            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent((GAProgressionStatus)ev.progressionStatus,
                                ev.progression1);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(ev.progression3))
                        {
                            // The value is converted to int for the SDK, so a fractional value
                            // such as 2.9 is sent as 2.
                            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent((GAProgressionStatus)ev.progressionStatus,
                                ev.progression1, ev.progression2, ev.progression3, (int)ev.Value.Value);
                        }
                        else if (!string.IsNullOrWhiteSpace(ev.progression2))
                        {
                            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent((GAProgressionStatus)ev.progressionStatus,
                                ev.progression1, ev.progression2, (int)ev.Value.Value);
                        }
                        else
                        {
                            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent((GAProgressionStatus)ev.progressionStatus,
                                ev.progression1, (int)ev.Value.Value);
                        }
                    }


                    break;
                }
            }
        }
    }

}
