/*
 * Daily variant of the manipulator creature. On enable it derives the anomaly level from current
 * sanity through a curve and resets the anomaly chance. It then caps how many anomalies can start
 * per day and rolls each one against that chance. It also adjusts the sanity module's buffer: it
 * removes sanity when laudanum is used while an anomaly runner or manipulator effect exists, and
 * adds the batch's sanity increase when an anomaly run succeeds. Punishments and finished anomaly
 * runs send analytics design events tagged with the current day.
 */
using MiteZa.AnalyticsModule;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;
using AnalyticsGameModule = MiteZa.AnalyticsModule.AnalyticsGameModule;

namespace TrustYourDoctor.Runtime.Creatures
{
    public class DailyManipulatorCreature : ManipulatorCreature
    {
        /// <summary>
        /// Maps sanity multiplied by 0.01 (75 becomes 0.75) to an anomaly level; the cast to int
        /// truncates, so a curve value of 2.9 gives level 2.
        /// </summary>
        [Header("Day manipulator data")]
        [SerializeField]
        private AnimationCurve anomalyOffsetCurve;

        [SerializeField]
        private float sanityDecreaseOfLaudanum = 3f;

        /// <summary>
        /// Upper bound on anomaliesStarted; once it is reached, CheckForAnomaly returns false
        /// without consulting the base check.
        /// </summary>
        [SerializeField]
        private int maxAnomalyPerDay = 4;

        /// <summary>
        /// Starting chance for each anomaly roll, set on enable and restored whenever an anomaly is
        /// disposed.
        /// </summary>
        [SerializeField]
        protected float anomalyDefaultChance = .3f;

        [SerializeField]
        protected float anomalyChanceIncrease = .05f;

        protected float anomalyChance;

        protected override void OnEnable()
        {
            base.OnEnable();
            float normalizedSanity = GameModulesHandler.GameModules.GetModule<SanityModule>().SanityValue * 0.01f;
            int offset = (int)anomalyOffsetCurve.Evaluate(normalizedSanity);
            anomalyLevel = offset;
            anomalyChance = anomalyDefaultChance;
        }

        protected override bool CheckForAnomaly(VisitorProcess argVisitorProcess)
        {
            if (anomaliesStarted >= maxAnomalyPerDay) return false;

            return base.CheckForAnomaly(argVisitorProcess);
        }

        protected override bool CheckAnomalyChance()
        {
            return MathExtensions.RandomChance(anomalyChance);
        }

        /// <summary>
        /// After the base punishment logic, sends a "Day N / Sanity / Punishment" design event with
        /// value 1.
        /// </summary>
        protected override void OnPunishmentBegan()
        {
            base.OnPunishmentBegan();
            var variablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            var analyticsModule = GameModulesHandler.GlobalModules.GetModule<AnalyticsGameModule>();
            analyticsModule.CollectEvent(new DesignEvent(new[] { $"Day {variablesModule.GetCurrentDay()}", "Sanity", "Punishment" })
            {
                Value = 1
            });
        }

        public override void OnLaudanumUsed()
        {
            Debug.Log("Manipulator detected laudanum use");
            // The penalty applies only while an anomaly runner or manipulator effect exists, and
            // it is applied before the base handling runs.
            if (anomaliesRunner != null || manipulatorEffect != null)
            {
                GameModulesHandler.GameModules.GetModule<SanityModule>().sanityValueBuffer -= sanityDecreaseOfLaudanum;
            }
            base.OnLaudanumUsed();
        }

        protected override void OnAnomalyDisposed()
        {
            anomalyChance = anomalyDefaultChance;
        }

        protected override void OnAnomalyRunnerFinished()
        {
            // Success adds the batch's sanity increase to the buffer. The Miss Anomaly analytics
            // event is sent after either outcome, and the base handler runs last.
            if (anomaliesRunner.WasSuccessfull)
            {
                GameModulesHandler.GameModules.GetModule<SanityModule>().sanityValueBuffer += anomaliesRunner.batch.SanityIncrease;
            }
            var variablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            var analyticsModule = GameModulesHandler.GlobalModules.GetModule<AnalyticsGameModule>();
            analyticsModule.CollectEvent(new DesignEvent(new[] { $"Day {variablesModule.GetCurrentDay()}", "Sanity", "Miss Anomaly" })
            {
                Value = 1
            });
            base.OnAnomalyRunnerFinished();
        }
    }
}
