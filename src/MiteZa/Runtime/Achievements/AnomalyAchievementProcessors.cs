/*
 * Tracks anomaly, laudanum and lighting achievements from game event buses. StartProcessor
 * subscribes three handlers, and EndProcessor removes them only if the event module can still be
 * found. Drinking laudanum raises a good-usage stat when the Manipulator creature has active
 * anomalies and a bad-usage stat otherwise. Entering a working day state resets the missed-anomaly
 * tally and records whether no lighting is set; reaching the day conclusion state then unlocks
 * achievements for three or more missed anomalies and for a day begun without lights.
 */
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.EventsBus;
using MiteZa.GameModules;

namespace MiteZa.Runtime.Achievements
{
    public class AnomalyAchievementProcessors : AchievementProcessor
    {
        /// <summary>
        /// Number of anomaly progress events since the last working state began; reset there and
        /// read at day conclusion.
        /// </summary>
        private int _missedAnomaly;
        /// <summary>
        /// True when no lighting was current at the moment the working state started.
        /// </summary>
        private bool _startedWithoutLights;


        public override void StartProcessor()
        {
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventModule.DayFlowEventsBus.OnDayStateChanged += OnStateChanged;
            eventModule.SanityEventBus.OnAnomalyLevelProgress += OnAnomalyMissed;
            eventModule.InteractableEventBus.OnDrankLaudanum += OnDrunkLaudanum;
        }


        public override void EndProcessor()
        {
            // Teardown returns quietly, leaving handlers attached, when the event module is no
            // longer available.
            if (!GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventModule))
            {
                return;
            }

            eventModule.DayFlowEventsBus.OnDayStateChanged -= OnStateChanged;
            eventModule.SanityEventBus.OnAnomalyLevelProgress -= OnAnomalyMissed;
            eventModule.InteractableEventBus.OnDrankLaudanum -= OnDrunkLaudanum;
        }


        private void OnDrunkLaudanum()
        {
            var creaturesModule = GameModulesHandler.GameModules.GetModule<CreaturesModule>();
            var achievementModule = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();

            // While the achievements module is blocked, neither laudanum stat is changed.
            if (achievementModule.isBlocked)
            {
                return;
            }

            // A missing Manipulator counts as bad usage, the same as one with zero active
            // anomalies.
            if (creaturesModule.TryGetCreature("Manipulator", out ManipulatorCreature manipulator))
            {
                if (manipulator.ActiveAnomaliesCount > 0)
                {
                    achievementModule.ChangeStat("laudanum_good_usage", 1f);
                }
                else
                {
                    achievementModule.ChangeStat("laudanum_bad_usage", 1f);
                }
            }
            else
            {
                achievementModule.ChangeStat("laudanum_bad_usage", 1f);
            }
        }


        private void OnStateChanged(DayState argDayState)
        {
            // Any state implementing IWorkingState starts a fresh tally; a null CurrentLighting
            // marks a lights-off start.
            if (argDayState is IWorkingState)
            {
                _missedAnomaly = 0;

                var lightingModule = GameModulesHandler.GameModules.GetModule<LightingGameModule>();
	            _startedWithoutLights = lightingModule.CurrentLighting == null;
            }

            var achievementModule = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();
            if (argDayState is DayConclusionState)
            {
                // Example: three anomaly progress events since the working state began give 3 and
                // unlock; two do not.
                if (_missedAnomaly >= 3)
                {
                    achievementModule.UnlockAchievement("miss_3_anomaly_in_day");
                }

                if (_startedWithoutLights)
                {
	                achievementModule.UnlockAchievement("complete_day_without_lights");
                }
            }
        }


        private void OnAnomalyMissed(AnomalyEventContext argMissed)
        {
            _missedAnomaly++;
        }
    }
}
