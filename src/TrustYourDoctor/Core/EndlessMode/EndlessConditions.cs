/*
 * Serializable endless-mode conditions. Each one answers a yes/no question from live game modules:
 * elapsed run time, the last visitor's treatment score, the last change to that score, the current
 * event's use count, or the total patient count. All of them share the ICondition contract through
 * the abstract base. Each Evaluate looks up its module at the moment it is called, so results
 * follow current game state.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.Modes;
using UnityEngine;

namespace TrustYourDoctor.Core.EndlessMode
{
    public abstract class EndlessConditions : ICondition
    {
        public abstract bool Evaluate();
    }

    [System.Serializable]
    public class RunTimeCondition : EndlessConditions
    {
        [SerializeField] private float fromSeconds;
        /// <summary>
        /// Upper bound in seconds. Evaluate treats any value of zero or below as no upper bound, so
        /// the default of -1 leaves the condition open-ended once fromSeconds is reached.
        /// </summary>
        [SerializeField, Tooltip("set to negative to always work")] private float toSeconds = -1;

        public RunTimeCondition() {}

        public override bool Evaluate()
        {
            // Unlike the other conditions, a missing time module throws here instead of returning
            // false.
            if (!GameModulesHandler.GameModules.TryGetModule<EndlessModeGameTimeModule>(out var gameTimeModule))
            {
                throw new System.Exception("Salam");
            }

            // Both bounds are inclusive. With fromSeconds 60 and toSeconds 120, a run at 90 s
            // passes and a run at 121 s fails.
            return gameTimeModule.RealTimeSinceBeginning >= fromSeconds &&
                   (toSeconds <= 0 || gameTimeModule.RealTimeSinceBeginning <= toSeconds);
        }
    }

    [System.Serializable]
    public class LatestPatientScoreCondition : EndlessConditions
    {
        [SerializeField] private float minScore;
        [SerializeField] private float maxScore;

        public override bool Evaluate()
        {
            // Returns false when the events module is absent, when no visitor has been processed
            // yet, or when the last visitor is not a patient.
            if (!GameModulesHandler.GameModules.TryGetModule(out EndlessEventsModule eventModule)
                || eventModule.lastVisitorProcess == null
                || eventModule.lastVisitorProcess.Visitor is not PatientModel patient)
            {
                return false;
            }

            return patient.TreatmentModel.TreatmentScore >= minScore && patient.TreatmentModel.TreatmentScore <= maxScore;
        }
    }
    
    [System.Serializable]
    public class LastScoreDeltaCondition : EndlessConditions
    {
        [SerializeField] private float minDelta;
        [SerializeField] private float maxDelta;

        public override bool Evaluate()
        {
            if (!GameModulesHandler.GameModules.TryGetModule(out EndlessEventsModule eventModule)
                || eventModule.lastVisitorProcess == null
                || eventModule.lastVisitorProcess.Visitor is not PatientModel patient)
            {
                return false;
            }

            // Same inclusive check as the score condition, applied to the last score change. With
            // minDelta -5 and maxDelta 0, only deltas from -5 through 0 pass.
            return patient.TreatmentModel.LastScoreDelta >= minDelta && patient.TreatmentModel.LastScoreDelta <= maxDelta;
        }
    }

    [System.Serializable]
    public class EventUseCountCondition : EndlessConditions
    {
        [SerializeField] private int count;
        /// <summary>
        /// Selects the comparison. false means at least count uses and true means at most count.
        /// Both are inclusive, so a usage equal to count passes either way.
        /// </summary>
        [SerializeField] private bool smallerThan;
        
        public override bool Evaluate()
        {
            if (!GameModulesHandler.GameModules.TryGetModule(out EndlessEventsModule module))
            {
                return false;
            }

            var usageCount = module.CurrentEvent.eventsCount;

            if (!smallerThan)
            {
                return usageCount >= count;
            }
            
            return usageCount <= count;
        }
    }

    [System.Serializable]
    public class PatientsCountCondition : EndlessConditions
    {
        [SerializeField] private int minPatientsCount;
        [SerializeField] private int maxPatientCount;

        public override bool Evaluate()
        {
            var endless = GameModulesHandler.GameModules.GetModule<EndlessBaseModule>();
            // Inclusive on both ends. With both fields left at 0, only a total of zero passes
            // until maxPatientCount is given a value.
            return endless.TotalPatients >= minPatientsCount && endless.TotalPatients <= maxPatientCount;
        }
    }
}
