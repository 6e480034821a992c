/*
 * Plays a one-shot warning sound once the in-game clock passes a set time of day. The constructor
 * converts the TimeRange to seconds and subscribes to minute updates. Each update compares
 * ElapsedGameSeconds with that threshold, and the first update at or past it plays the sound and
 * ends the runner, which unsubscribes it.
 */
using System.Linq;
using MiteZa.GameModules;
using FMODUnity;
using TrustYourDoctor.Core.OfficeVisuals;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.ScriptableScheduleEvents
{
    public class WorkTimeWarningRunner : EventRunnerBase
    {
        private readonly EventReference audio;
        private float startTime;
        private TimeGameModule timeModule;

        public WorkTimeWarningRunner(TimeRange startTime, EventReference audio)
        {
            this.audio = audio;

            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            timeModule = GameModulesHandler.GameModules.GetModule<TimeGameModule>();

            this.startTime = TimeGameModule.TimeToSeconds(startTime);

            eventModule.TimeEventBus.OnMinuteUpdated += OnTimeUpdated;
        }

        protected override void End()
        {
            base.End();
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventModule))
            {
                eventModule.TimeEventBus.OnMinuteUpdated -= OnTimeUpdated;
            }
        }

        /// <summary>
        /// The minute value passed in is unused; the check reads elapsed seconds from
        /// TimeGameModule.
        /// </summary>
        private void OnTimeUpdated(int a)
        {
            if (timeModule.ElapsedGameSeconds >= startTime)
            {
                // The sound is placed at the furniture keyed "Clock"; if there is none, it plays
                // at the origin.
                Vector3? pos = GameModulesHandler.GameModules.GetModule<OfficeVisualsGameModule>().furniture.FirstOrDefault(f => f.Key == "Clock")?.transform.position;
                AudioManager.instance.PlayOneShot(audio, pos ?? default);
                End();
            }
        }
    }
}
