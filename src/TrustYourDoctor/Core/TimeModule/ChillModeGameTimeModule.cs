/*
 * Paces the clock by visitors. The working period is split into equal slots, one per event on the
 * current day, and the clock eases toward the end of the current visitor's slot, moving faster the
 * further behind it is. A day state change resets the slot count and the index, and each new
 * visitor process advances the index by one.
 */
using TrustYourDoctor.Core.GameVariables;
using UnityEngine;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.StorySystem;
using TrustYourDoctor.Core.DayTime;

namespace TrustYourDoctor.Core.TimeModule
{
    public class ChillModeGameTimeModule : TimeGameModule
    {
        private const float TimeAccelerationCoefficent = 1.5f;
        private const float TimeScale = 0.3f;

        private bool _tickTime;
        private int _charactersToComeCount;
        private int _currentCharacterIndex;

        public override void Start()
        {
            base.Start();
            var eventsBus = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventsBus.DayFlowEventsBus.OnDayStateChanged += OnDayStateChanged;
            eventsBus.ProcessGenerationEventBus.OnProcessStart += OnNewVisitorProcessStarted;
        }

        public override void End()
        {
            base.End();
            var eventsBus = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventsBus.DayFlowEventsBus.OnDayStateChanged -= OnDayStateChanged;
            eventsBus.ProcessGenerationEventBus.OnProcessStart -= OnNewVisitorProcessStarted;
        }

        protected override void TickElapsedTime()
        {
            if (!_tickTime || _charactersToComeCount <= 0)
                return;

            var beginTimeInSeconds = TimeToSeconds(targetTimeRange.beginTime);
            // Only the hour difference is used; minutes of both range ends are ignored. With 0
            // visitors the clock does not tick.
            var targetTimeInSeconds = TimeToSeconds(
                targetTimeRange.endTime.hours - targetTimeRange.beginTime.hours,
                0) / _charactersToComeCount;
            // Before the first visitor arrives the index is 0, so the target is the begin time
            // itself and the clock waits there.
            var currentTargetTime = beginTimeInSeconds + targetTimeInSeconds * _currentCharacterIndex;            
            var previousTargetTime = beginTimeInSeconds + targetTimeInSeconds * (_currentCharacterIndex - 1);
            
            var scaledDeltaTime = Time.deltaTime * ScaledClockDeltaTime;

            var remainingTargetTime = currentTargetTime - elapsedGameSeconds;
            var deltaTargetTime = currentTargetTime - previousTargetTime;
            // The speed boost grows with the square of the share of the slot still remaining. With
            // begin 9:00, end 17:00 and 4 visitors, each slot is 7200 s and visitor 1 targets
            // 11:00. At 9:00 the ratio is 1, so the multiplier is 0.3 + 1.5 = 1.8; at 10:00 it is
            // 0.3 + 0.375 = 0.675, and it approaches 0.3 near the target.
            float timeBonus = TimeAccelerationCoefficent * Mathf.Pow(remainingTargetTime / deltaTargetTime, 2);
            
            var deltaTime = scaledDeltaTime * (TimeScale + timeBonus);

            // MoveTowards never overshoots, so the clock holds at the slot end until the next
            // visitor raises the index.
            elapsedGameSeconds = Mathf.MoveTowards(elapsedGameSeconds, currentTargetTime, deltaTime);
        }

        void OnDayStateChanged(DayState argDayState)
        {
            // Only working states tick; any other state freezes the clock without resetting the
            // slot data.
            _tickTime = argDayState is IWorkingState;
            if (!_tickTime)
                return;

            var globalModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            var storyModule = GameModulesHandler.GameModules.GetModule<GameStoryModule>();
            var currentDay = globalModule.GetCurrentDay();
            var dayEvents = storyModule.dayCalendar.GetDayNodes(currentDay);
            _charactersToComeCount = dayEvents.EventsCount;
            _currentCharacterIndex = 0;
        }

        private void OnNewVisitorProcessStarted(Core.PatientAcceptance.VisitorProcess argVisitor)
        {
            _currentCharacterIndex++;
        }
    }
}
