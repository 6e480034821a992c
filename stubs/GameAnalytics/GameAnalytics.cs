// Stand-in for the GameAnalytics SDK's entry points (GameAnalyticsSDK.GameAnalytics, GameAnalyticsSDK.Events.GA_SpecialEvents): records the events it is sent, sends nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    // One event as it was handed to the SDK. The SDK's enums live with the game's scripts, so the
    // progression status is kept as the enum value it was given.
    public sealed class SentEvent
    {
        public string Kind;
        public string EventId;
        public Enum ProgressionStatus;
        public float? Value;

        public override string ToString() => $"{Kind} {ProgressionStatus} {EventId} {Value}";
    }

    public class GameAnalytics : MonoBehaviour
    {
        public static readonly List<SentEvent> SentEvents = new();
        public static bool Initialized { get; private set; }

        /// <summary>
        /// Only sets the flag, whereas the GameAnalytics SDK reads its settings and starts a
        /// session here.
        /// </summary>
        public static void Initialize() => Initialized = true;

        public static void NewDesignEvent(string eventName) => Record("Design", eventName, null, null);
        public static void NewDesignEvent(string eventName, float eventValue) => Record("Design", eventName, null, eventValue);

        public static void NewProgressionEvent(Enum progressionStatus, string progression01) =>
            Record("Progression", progression01, progressionStatus, null);
        public static void NewProgressionEvent(Enum progressionStatus, string progression01, string progression02) =>
            Record("Progression", progression01 + ":" + progression02, progressionStatus, null);
        public static void NewProgressionEvent(Enum progressionStatus, string progression01, string progression02, string progression03) =>
            Record("Progression", progression01 + ":" + progression02 + ":" + progression03, progressionStatus, null);
        public static void NewProgressionEvent(Enum progressionStatus, string progression01, int score) =>
            Record("Progression", progression01, progressionStatus, score);
        public static void NewProgressionEvent(Enum progressionStatus, string progression01, string progression02, int score) =>
            Record("Progression", progression01 + ":" + progression02, progressionStatus, score);
        public static void NewProgressionEvent(Enum progressionStatus, string progression01, string progression02, string progression03, int score) =>
            Record("Progression", progression01 + ":" + progression02 + ":" + progression03, progressionStatus, score);

        private static void Record(string kind, string eventId, Enum status, float? value) =>
            SentEvents.Add(new SentEvent { Kind = kind, EventId = eventId, ProgressionStatus = status, Value = value });
    }
}

namespace GameAnalyticsSDK.Events
{
    /// <summary>
    /// Empty here, whereas the SDK's component sends FPS events on its own.
    /// </summary>
    public class GA_SpecialEvents : MonoBehaviour
    {
    }
}
