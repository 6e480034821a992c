/*
 * Decides whether a new patient may be a fishman and whether disease may spread, using curves
 * keyed by the alive fishman count from FishmanGameplayModule. OnEnable samples both curves once
 * and activates the creature, which subscribes to the fishman and process-start event buses. Those
 * events feed two counters that are checked against the per-day caps. They also drive a spawn
 * chance that climbs with each ordinary patient and drops back to its base value when a fishman
 * patient's process starts.
 */
using TrustYourDoctor.Character;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;
using TrustYourDoctor.Runtime.EventsBus;

namespace TrustYourDoctor.Runtime.Creatures
{
    public class DailyFishmanCreature : FishmanCreature
    {
        [SerializeField]
        [Tooltip("Y is [0;1] spawn chance, X is ALIVE fishman count")]
        private AnimationCurve spawnChanceCurve;

        [SerializeField]
        [Tooltip("Y is [0;1] spread chance, X is ALIVE fishman count")]
        private AnimationCurve diseaseSpreadChanceCurve;

        /// <summary>
        /// Counts fishman patients whose visit process has started; CanBeFishman compares it with
        /// maxFishmenPerDay.
        /// </summary>
        private int spawnedFishmen = 0;

        /// <summary>
        /// Counts characters reported through OnCharacterBecameFishman; CanSpreadDisease compares
        /// it with maxDiseaseSpreadPerDay.
        /// </summary>
        private int diseasesSpreadAmount = 0;

        [SerializeField]
        [Tooltip("Spawn chance increase per non-fish patient")]
        private float spawnChanceIncrease = 0.05f;

        /// <summary>
        /// Rises by spawnChanceIncrease for each non-fishman patient and falls back to
        /// defaultSpawnChance when a fishman patient arrives.
        /// </summary>
        private float spawnChance;
        private float spreadChance;

        /// <summary>
        /// Curve value captured once in OnEnable; every reset returns to this value rather than
        /// re-evaluating the curve.
        /// </summary>
        private float defaultSpawnChance;

        /// <summary>
        /// Zero or negative disables the cap.
        /// </summary>
        [SerializeField]
        private int maxFishmenPerDay;

        [SerializeField]
        private int maxDiseaseSpreadPerDay;

        private void OnEnable()
        {
            // The default must be evaluated before ResetSpawnChance copies it into spawnChance.
            defaultSpawnChance = EvaluateSpawnChance();
            spreadChance = EvaluateSpreadChance();
            ResetSpawnChance();
            Activate();
        }

        private void OnDestroy()
        {
            if(IsActive)
            {
                Deactivate();
            }
        }
        /// <summary>
        /// The cap and IsActive are checked before the roll, so a reached cap returns false without
        /// rolling. For example, with a cap of 3 and three fishmen spawned, it returns false; with
        /// a cap of 0 it always rolls.
        /// </summary>
        public override bool CanBeFishman() => (maxFishmenPerDay <= 0 || spawnedFishmen < maxFishmenPerDay) && IsActive && MathExtensions.RandomChance(spawnChance);
        public override bool CanSpreadDisease() => (maxDiseaseSpreadPerDay <= 0 || diseasesSpreadAmount < maxDiseaseSpreadPerDay) && IsActive && MathExtensions.RandomChance(spreadChance);

        protected override void OnActivate()
        {
            var eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();

            eventGameModule.FishmanEventBus.OnCharacterBecameFishman += OnCharacterBecameFishman;
            eventGameModule.ProcessGenerationEventBus.OnProcessStart += OnProcessStarted;
        }

        protected override void OnDeactivate()
        {
            // TryGetModule lets deactivation during teardown pass quietly when the event module is
            // already gone.
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventGameModule))
            {
                eventGameModule.FishmanEventBus.OnCharacterBecameFishman -= OnCharacterBecameFishman;
                eventGameModule.ProcessGenerationEventBus.OnProcessStart -= OnProcessStarted;
            }
        }

        private void OnCharacterBecameFishman(CharacterInfoObject character)
        {
            diseasesSpreadAmount++;
        }

        /// <summary>
        /// Only PatientModel visitors count. With a default of 0.1 and an increase of 0.05, three
        /// ordinary patients raise the chance to 0.25, and a fishman patient sets it back to 0.1.
        /// </summary>
        private void OnProcessStarted(VisitorProcess argVisitorProcess)
        {
            if (argVisitorProcess.Visitor is PatientModel patient)
            {
                if (patient.IsFishman)
                {
                    spawnedFishmen++;
                    ResetSpawnChance();
                }
                else
                {
                    this.spawnChance += spawnChanceIncrease;
                }
            }
        }

        private float EvaluateSpawnChance()
            => spawnChanceCurve.Evaluate(GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>().AliveFishmenCount);

        private float EvaluateSpreadChance()
            => diseaseSpreadChanceCurve.Evaluate(GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>().AliveFishmenCount);
        
        private void ResetSpawnChance() =>
            spawnChance = defaultSpawnChance;
    }
}
