/*
 * Sends game analytics through an adapter and keeps a per-id tally of events to send later. Start
 * loads the analytics backend and then initializes the adapter, so it must run before any event is
 * triggered. CollectEvent merges events that share an EventId into one stored event, and
 * TriggerCollectedEvents sends those and empties the store. OnDayEnded skips the store and sends
 * at once, reading the day's records and the current day from other game modules.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;

namespace MiteZa.AnalyticsModule
{
    public class AnalyticsGameModule : GameModule
    {
        private readonly AnalyticsLoader Loader = new GameAnalytics.GameAnalyticsLoader();
        private readonly IAnalyticsAdapter Adapter = new GameAnalytics.GameAnalyticsAdapter();

        private Dictionary<string, Event> collectedEvents = new Dictionary<string, Event>();

        public override void Start()
        {
            Loader.Load();
            Adapter.Initialize();
        }

        public override void End()
        {
            base.End();
        }
        
        public void CollectEvent(Event argEvent)
        {
            // Only the first event for an id is stored, and later ones add their Value to that
            // same object, so the caller's first instance changes too; float? addition gives null
            // if either side is null, e.g. 2 + 3 gives 5 but null + 3 gives null.
            if (collectedEvents.TryGetValue(argEvent.EventId, out var oldEvent))
            {
                oldEvent.Value += argEvent.Value;
                return;
            }

            collectedEvents.Add(argEvent.EventId, argEvent);
        }

        public void OnDayEnded()
        {
            // With no daily records module registered, nothing is sent for the day.
            if (!GameModulesHandler.GameModules.TryGetModule(out DailyRecordsGameModule recordsGameModule))
                return;
            var day = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay();
            
            var reputation = 0f;
            // Each record sends its own treatment event with an id such as "Day 3:Treatment:" plus
            // its score key, while reputation changes are summed into one total sent after the
            // loop.
            foreach (var record in recordsGameModule.DailyRecords)
            {
                reputation += record.reputationChange;
                Adapter.TriggerEvent(new DesignEvent($"Day {day}", "Treatment", TreatmentUtils.TreatmentScoreAsKey(record.result)));
            }
            Adapter.TriggerEvent(new DesignEvent($"Day {day}", "Reputation") {Value = reputation});
        }

        public void TriggerEvent(Event argEvent)
        {
            Adapter.TriggerEvent(argEvent);
        }

        /// <summary>
        /// Sends the collected events once and clears them, so the next night sends only newer ones.
        /// </summary>
        public void TriggerCollectedEvents()
        {
            foreach (var (_, value) in collectedEvents)
            {
                TriggerEvent(value);
            }
            collectedEvents.Clear();
        }
    }

    public abstract class AnalyticsLoader
    {
        public abstract void Load();
    }

    public abstract record Event
    {
        public abstract string EventId { get; }
        public abstract float? Value { get; set; }
    }
    
    public record DesignEvent : Event
    {
        private readonly string[] _eventNodes;
        private float? _value;

        public DesignEvent(params string[] argEventNodes)
        {
            _eventNodes = argEventNodes;
        }

        /// <summary>
        /// Joins the nodes with colons, e.g. ("Day 3", "Reputation") gives "Day 3:Reputation"; with
        /// no nodes, Aggregate without a seed throws InvalidOperationException.
        /// </summary>
        public override string EventId => _eventNodes.Aggregate((x, y) => x + ":" + y);

        public override float? Value
        {
            get => _value;
            set => _value = value;
        }
    }
    
    public record ResourceEvent : Event
    {
        private readonly string[] _eventNodes;
        private float? _value;

        public ResourceEvent(params string[] argEventNodes)
        {
            _eventNodes = argEventNodes;
        }

        public override string EventId => _eventNodes.Aggregate((x, y) => x + ":" + y);

        public override float? Value
        {
            get => _value;
            set => _value = value;
        }
    }
    
    public record ProgressionEvent : Event
    {
        public enum ProgressionStatus { Undefined, Start, Complete, Fail }

        public ProgressionStatus progressionStatus;
        public string progression1, progression2, progression3;
        private float? _value;

        /// <summary>
        /// Null parts interpolate as empty text, so with only progression1 "W1" and progression2
        /// "L2" set the id is "W1:L2:".
        /// </summary>
        public override string EventId => $"{progression1}:{progression2}:{progression3}";

        public override float? Value
        {
            get => _value;
            set => _value = value;
        }
    }
}
