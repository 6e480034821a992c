/*
 * Holds the in-game clock as seconds since midnight and runs it between the begin and end times
 * configured for a day state. StartDayTimer jumps to the state's begin time and enables ticking.
 * On each Tick, the subclass advances the seconds; the module then raises minute and hour events
 * for changed values. Once the end time is reached, it clamps to that time, raises the alarm once
 * and stops. EndDayTimer jumps straight to the end time with ticking off.
 */
using System.Linq;
using MiteZa.GameModules;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Core.TimeModule
{
    public abstract class TimeGameModule : GameModule
    {
        /// <summary>
        /// Reset only by SetTime, so the alarm sounds at most once per set time.
        /// </summary>
        private bool _isAlarmStarted;
        
        /// <summary>
        /// With the other two scales at 1, one real second adds 144 game seconds, so a 12-hour span
        /// passes in 300 real seconds.
        /// </summary>
        public float normalizedTimeScale = 144f;
        public float clockTimeScale = 1f;
        public float focusPointTimeScale = 1f;
        
        public const int SecondsInTwelveHours = 12 * 60 * 60;
        
        protected float elapsedGameSeconds;
        /// <summary>
        /// Starts true so the clock stays frozen until StartDayTimer is called.
        /// </summary>
        private bool targetReached = true;
        protected DayStateTimeRange.StateAndRange targetTimeRange;

        protected abstract void TickElapsedTime();
        
        private System.Collections.Generic.List<DayStateTimeRange.StateAndRange> dayStateTimeRanges;
        /// <summary>
        /// Loaded from the Resources asset on first access and cached afterwards.
        /// </summary>
        public System.Collections.Generic.List<DayStateTimeRange.StateAndRange> DayStateTimeRanges =>
            dayStateTimeRanges ??= Resources.Load<DayStateTimeRange>("DayStateTimeRanges").timeRanges;

        protected float ScaledClockDeltaTime => clockTimeScale * normalizedTimeScale * focusPointTimeScale;

        public float ElapsedGameSeconds => elapsedGameSeconds;
        public (int hours, int minutes) ElapsedGameTime => SecondsToTime(elapsedGameSeconds);
        
        public override void Start() { }

        public override void End() { }

        public override void Tick() => TickTime();

        public void SetTime(int hour, int minute)
        {
            _isAlarmStarted = false;
            this.elapsedGameSeconds = TimeToSeconds(hour, minute);
            GameModulesHandler.GameModules.GetModule<EventGameModule>().TimeEventBus.InvokeTimeSet(hour, minute);
        }

        public void StartDayTimer(DayState state)
        {
            var stateType = state.GetType();
            // Matches exact runtime types only, so a subclass of a configured state needs its own
            // entry; on a miss the clock is left where it is.
            targetTimeRange = DayStateTimeRanges.FirstOrDefault(r => r.stateType.Type == stateType);
            
            if (targetTimeRange == null)
            {
                Debug.LogError(string.Format("Target time range not found for state {0}", stateType));
                return;
            }

            targetReached = false;
            
            var range = targetTimeRange.beginTime;
            SetTime(range.hours, range.minutes);
        }
        public void EndDayTimer(DayState state)
        {
            var stateType = state.GetType();
            targetTimeRange = DayStateTimeRanges.FirstOrDefault(r => r.stateType.Type == stateType);
            
            if (targetTimeRange == null)
            {
                Debug.LogError(string.Format("Target time range not found for state {0}", stateType));
                return;
            }

            // Ticking stays off, so the clock holds the end time.
            targetReached = true;
            
            var range = targetTimeRange.endTime;
            SetTime(range.hours, range.minutes);
        }

        public void TickTime()
        {
            if (targetReached) return;

            var timeBus = GameModulesHandler.GameModules.GetModule<EventGameModule>().TimeEventBus;

            var previousTimeInSeconds = elapsedGameSeconds;
            TickElapsedTime();

            var (lastHour, lastMinute) = SecondsToTime(previousTimeInSeconds);
            var (currentHour, currentMinute) = SecondsToTime(elapsedGameSeconds);
            
            // Each event fires at most once per tick and carries only the new value, however many
            // minutes a single tick skips.
            if (currentMinute != lastMinute) timeBus.InvokeMinuteUpdated(currentMinute);
            if (currentHour != lastHour) timeBus.InvokeHourUpdated(currentHour);
            
            var targetExceeidingTime = TimeReached(targetTimeRange.endTime.hours, targetTimeRange.endTime.minutes, currentHour, currentMinute);

            if (targetExceeidingTime)
            {
                if (!_isAlarmStarted)
                {
                    _isAlarmStarted = true;
                    timeBus.InvokeAlarmStarted(ClockAlarmType.Bird);
                }
                
                targetReached = true;
                // Snapping back discards whatever overshoot the last tick produced.
                elapsedGameSeconds = TimeToSeconds(targetTimeRange.endTime.hours, targetTimeRange.endTime.minutes);
            }            
        }

        public bool IsTargetReached() => targetReached;

        public static (int, int) SecondsToTime(float elapsedTimeInSeconds)
        {
            // Truncates to whole minutes and does not wrap hours; for example, 90061 s gives 1501
            // minutes, which is (25, 1).
            var elapsedMinutes = (int)(elapsedTimeInSeconds / 60f);
            return (elapsedMinutes / 60, elapsedMinutes % 60);
        }
        
        public static float TimeToSeconds(float gameHours, float gameMinutes) => (gameHours * 60f + gameMinutes) * 60f;
        public static float TimeToSeconds(TimeRange timeRange) => (timeRange.hours * 60 + timeRange.minutes) * 60;
        public static bool TimeReached(int targetHour, int targetMinutes, int currentHour, int currentMinutes)
        {
            // With a target of 17:30, 17:29 gives false, while 17:30 and 18:05 give true.
            return currentHour > targetHour || (currentHour == targetHour && currentMinutes >= targetMinutes);
        }
    }
}
