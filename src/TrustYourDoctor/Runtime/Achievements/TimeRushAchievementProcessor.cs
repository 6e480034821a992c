/*
 * Tracks the time-rush achievements by listening to game events. StartProcessor looks up the
 * five-patients achievement and, only while it is still locked, ensures a TimeRushAchievementSave
 * exists and subscribes to patient arrivals and departures. Arrivals append a timestamp to that
 * save's list; departures prune old timestamps and unlock once enough remain inside the two-minute
 * window. Apart from that achievement, it also listens for countdown time being added and starts a
 * coroutine that waits for ten minutes of play. EndProcessor removes the event and countdown
 * handlers.
 */
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.Runtime.Achievements;
using MiteZa.SaveSystem;
using System.Collections;
using TrustYourDoctor.Core.Countdown;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.SaveModules;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Achievements
{
    public class TimeRushAchievementProcessor : AchievementProcessor
    {
        /// <summary>
        /// Number of arrival timestamps that must still be inside the window when a treated patient
        /// leaves.
        /// </summary>
        const int PatientsToHealInTime = 5;
        /// <summary>
        /// Window length in seconds (120). It serves both as the sliding window for arrivals and as
        /// the countdown total for the two-minute achievement.
        /// </summary>
        const float TimeToHealAll = 2 * 60;
        /// <summary>
        /// When true, a patient leaving with a score of zero or below empties the arrival list, so
        /// the streak starts over.
        /// </summary>
        const bool FailureResetsStreak = true;

        public override void StartProcessor()
        {
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            var (FastHealAchievement, Unlocked) = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().GetAchievement("TR_treat_5_patients_in_2_mins");
            if (FastHealAchievement == null)
            {
                Debug.LogError("Achievement not found!");                
            }
            else if (!Unlocked)
            {
                // Registers the save module before the handlers are attached, because both
                // handlers fetch it with GetModule.
                SaveUtils.SaveData.AddModule<TimeRushAchievementSave>(true);

                eventModule.VisitorEventBus.VisitorArrived += FastHealAchievement_HandleArrivedVisitor;
                eventModule.VisitorEventBus.VisitorLeft += FastHealAchievement_HandleVisitorLeft;
            }
            // Subscribed even when the five-patient achievement is missing or already unlocked,
            // because the countdown achievements do not depend on it.
            GameModulesHandler.GameModules.GetModule<CountdownModule>().OnCountdownTimeAdded += OnCountdownTimeChanged;
            Singleton<GameModuleManager>.Instance.StartCoroutine(E_CheckPlayTime());
        }
        public override void EndProcessor()
        {
            // TryGetModule lets teardown proceed when the event module is already gone, unlike the
            // GetModule call in StartProcessor.
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var evModule))
            {
                evModule.VisitorEventBus.VisitorArrived -= FastHealAchievement_HandleArrivedVisitor;
                evModule.VisitorEventBus.VisitorLeft -= FastHealAchievement_HandleVisitorLeft;
            }
            if (GameModulesHandler.GameModules.TryGetModule<CountdownModule>(out var countdown))
            {
                countdown.OnCountdownTimeAdded -= OnCountdownTimeChanged;
            }
        }


        void FastHealAchievement_HandleArrivedVisitor(IVisitor argVisitor)
        {
            // Only patients count; other visitors are ignored.
            if (argVisitor is not PatientModel) return;

            var saveData = SaveUtils.SaveData.GetModule<TimeRushAchievementSave>();
            var currentTime = GameModulesHandler.GameModules.GetModule<EndlessModeGameTimeModule>().RealTimeSinceBeginning;
            // Pruning first means the list holds only arrivals from the last 120 seconds, plus
            // this one.
            UpdateVisitTimes(saveData, currentTime);
            saveData.patientsArriveTime.Add(currentTime);
        }
        void FastHealAchievement_HandleVisitorLeft(IVisitor argVisitor)
        {
            if (argVisitor is not PatientModel patient) return;

            var saveData = SaveUtils.SaveData.GetModule<TimeRushAchievementSave>();
            var currentTime = GameModulesHandler.GameModules.GetModule<EndlessModeGameTimeModule>().RealTimeSinceBeginning;
            // A failed treatment never triggers the unlock check.
            if (patient.TreatmentModel.TreatmentScore <= 0)
            {
                if (FailureResetsStreak)
                {
                    saveData.patientsArriveTime.Clear();
                }
                return;
            }

            UpdateVisitTimes(saveData, currentTime);

            // Counts arrivals still inside the window. For example, arrivals at 10, 40, 70, 100
            // and 125, then a treated patient leaving at 128: times below 8 are pruned, five
            // remain, and the achievement unlocks.
            if (saveData.patientsArriveTime.Count >= PatientsToHealInTime)
            {
                GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().UnlockAchievement("TR_treat_5_patients_in_2_mins");
                // Unsubscribing after the unlock stops any further tracking for the rest of this
                // run.
                if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var evModule))
                {
                    evModule.VisitorEventBus.VisitorArrived -= FastHealAchievement_HandleArrivedVisitor;
                    evModule.VisitorEventBus.VisitorLeft -= FastHealAchievement_HandleVisitorLeft;
                }
            }
        }

        void UpdateVisitTimes(TimeRushAchievementSave saveData, float currentTime)
        {
            if (saveData.patientsArriveTime.IsNullOrEmpty()) return;

            // Drops arrivals older than the window. At time 200, every timestamp below 80 is
            // removed and exactly 80 stays.
            saveData.patientsArriveTime.RemoveAll(t => t < currentTime - TimeToHealAll);
        }

        void OnCountdownTimeChanged(float argDeltaSeconds, float argTotalSeconds)
        {
            var achievements = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();
            if (argTotalSeconds >= TimeToHealAll)
            {
                achievements.UnlockAchievement("TR_earn_2_mins");
            }
            // Total before this addition, recovered by subtracting the delta.
            float lastTotal = argTotalSeconds - argDeltaSeconds;
            var treatBuffer = 1;
            // Needs a positive addition made while the previous total was above 0 and at most 1
            // second. For example, adding 5 to reach 5.8 gives 0.8, which unlocks; a previous
            // total of exactly 0 does not.
            if (argDeltaSeconds > 0 && lastTotal > 0 && lastTotal <= treatBuffer)
            {
                //Unlock achievement
                achievements.UnlockAchievement("TR_treat_with_1_sec_left");
            }
        }

        IEnumerator E_CheckPlayTime()
        {
            var timeModule = GameModulesHandler.GameModules.GetModule<EndlessModeGameTimeModule>();
            // Polls once per frame until 600 seconds of run time have passed, then unlocks.
            while (timeModule.RealTimeSinceBeginning < 10 * 60)
            {
                yield return null;
            }
            GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().UnlockAchievement("TR_survive_10_mins");
        }
    }
}
