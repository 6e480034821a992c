/*
 * Models one patient's treatment as a running score: -3 or below counts as dead, and the shown
 * score is clamped to -3..3. The constructor fills in missing symptoms, picks a fishman override
 * for fishman patients, and listens for the sign event, after which no more medicine is allowed.
 * UseMedicine takes its delta from the priest check, the override, or the medicine plus allergies,
 * and turns a delta of 3 or more, or -3 or less, into a fixed ±1000 outcome. It then records a
 * story slot and raises presentation and analytics events. Illness holds a category, a value and
 * symptoms; TreatmentSlot records one applied medicine and its parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.AnalyticsModule;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame.Overrides;
using Evdevel.Extensions;
using Testing.GlobalTests.Priest;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Reputation;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.Cult;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class TreatmentModel
    {
        public event Action<float> OnScoreChanged;
        public event Action<float> OnScoreValueDelta;
        public event Action OnDead;
        public event Action OnFullyHealed;
        public event Action<Medicine> OnMedicineUsed;
        
        public const bool USE_SECOND_CHANCE = false;

        private int secondChance = 2;
        private float _treatmentScore;
        private float _latestScoreChange;
        
        public bool applyRestrictions = true;
        
        private readonly Illness _illness;
        public readonly PatientModel patientModel;
        public readonly TreatmentStoryModel treatmentStoryModel;
        public TreatmentPresentationStrategy presentationStrategy;
        public ITreatmentOverride treatmentOverride;

        /// <summary>
        /// Set by OnSign once signing starts; from then on CanUseMedicine returns false.
        /// </summary>
        private bool medcardGivenToPatient;

        public float incomeMultiplier = 1;
        public float additionalIncome;
        public float additionalIncomeIfTreated;
        
        
        public Difficulty _difficulty;

        public float LastScoreDelta => _latestScoreChange;

        /// <summary>
        /// predefinedState seeds the raw score, otherwise 0; the difficulty sets the fishman
        /// transform level and the story's slot count.
        /// </summary>
        public TreatmentModel(Illness argIllness, PatientModel argPatient, Difficulty argDifficulty = Difficulty.Easy, TreatmentPresentationStrategy presentationStrategy = null, float? predefinedState = null)
        {
            _illness = argIllness;
            _difficulty = argDifficulty;
            patientModel = argPatient;

            if (argPatient.IsFishman)
            {
                GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>().SetTransformLevel(patientModel.CharacterInfo, argDifficulty);
            }
            
            // Symptoms are generated only when the illness arrives with none, so an illness that
            // already has symptoms keeps them.
            if (_illness.symptoms.IsNullOrEmpty())
            {
                _illness.SetSymptoms(_difficulty, patientModel);
            }

            if (argPatient.IsFishman)
            {
                treatmentOverride = new FishmanTreatmentOverride(patientModel);
            }

            _treatmentScore = predefinedState != null ? predefinedState.Value : 0;
            this.presentationStrategy = presentationStrategy ?? new TruthfulTreatmentStrategy();
            treatmentStoryModel = new TreatmentStoryModel(argDifficulty);

            GameModulesHandler.GameModules.GetModule<EventGameModule>().InteractableEventBus.OnStartToSign += OnSign;
        }

        private void OnSign()
        {
            medcardGivenToPatient = true;
        }

        /// <summary>
        /// The raw score can reach ±1000 after a decisive dose; this clamps it for display, so 1000
        /// reads as 3.
        /// </summary>
        public float TreatmentScore => Mathf.Clamp(_treatmentScore, -3, 3);
        public Illness Illness => _illness;
        /// <summary>
        /// Uses the unclamped score, so both -1000 and -3 count as dead.
        /// </summary>
        public bool IsDead => _treatmentScore <= -3;
        
        /// <summary>
        /// Returns false once the med card is signed, once the score reaches either bound of ±3, or
        /// once every story slot is used; a score of 2.5 with 4 of 5 slots used still allows a
        /// dose.
        /// </summary>
        public virtual bool CanUseMedicine()
        {
            if (medcardGivenToPatient)
            {
                return false;
            }
            
            var score = _treatmentScore;
            return score < 3 && score > -3 && treatmentStoryModel.HasFreeSlots();
        }
        
        public virtual void UseMedicine(Medicine argMedicine, bool argUsedByPatient = false)
        {
            argMedicine.Debug();

            GlobalGameVariablesModule globalGameVariablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            
            AnalyticsGameModule analyticsGameModule = GameModulesHandler.GlobalModules.GetModule<AnalyticsGameModule>();
            
            float scoreDelta = 0;

            // A matching priest instruction gives a huge delta, which the branch below turns into
            // a full heal; allergies are not checked on this path.
            if (GameModulesHandler.GameModules.TryGetModule<PriestGameModule>(out var module) && module.CheckMedicineInstruction(patientModel, argMedicine))
            {
                scoreDelta += 1000000;
            }
            else if (treatmentOverride == null)
            {
                // ApplyAllergies may replace the computed delta with -2, so it has to run after
                // the score is computed.
                scoreDelta = argMedicine.GetTreatmentScore(this);
                ApplyAllergies();
            }
            else
            {
                // A null from the override falls back to the medicine's own score; the override
                // also decides whether allergies apply.
                scoreDelta = treatmentOverride.GetTreatmentScoreDelta(this, argMedicine) ?? argMedicine.GetTreatmentScore(this);

                if (treatmentOverride.ApplyAllergies)
                {
                    ApplyAllergies();
                }
            }

            // Cult medicine is reported to its module for the patient currently inside, whatever
            // the score.
            if (argMedicine is CultMedicine)
            {
                var cultMedicineGameModule = GameModulesHandler.GameModules.GetModule<CultMedicineGameModule>();
                if (GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out PatientVisitProcess visitProcess))
                {
                    cultMedicineGameModule.UseCultMedicine(visitProcess.Patient.CharacterInfo);
                }
            }
            
            // A single delta of 3 or more heals outright: both the delta and the score become
            // 1000, so TreatmentScore reads 3 and CanUseMedicine refuses further doses.
            // OnFullyHealed fires before the values are set.
            if (scoreDelta >= 3)
            {
                OnFullyHealed?.Invoke();
                scoreDelta = 1000;
                _treatmentScore = 1000;
            }
            else if (scoreDelta <= -3)
            {
                // Likewise, a delta of -3 or less kills outright and sets both values to -1000.
                OnDead?.Invoke();
                scoreDelta = -1000;
                _treatmentScore = -1000;
            }
            else
            {
                // Smaller deltas add up; for example, -1.5 on a score of -2 gives -3.5, which
                // IsDead treats as dead.
                _treatmentScore += scoreDelta;

                if (IsDead)
                {
                    OnDead?.Invoke();
                }
            }
            
            _latestScoreChange = scoreDelta;
            
            // The strategy may alter what is shown, and a null result suppresses that event; the
            // real score is not affected.
            float? scoreChanged = presentationStrategy.ScoreChangedStrategy(scoreDelta);
            float? scoreValue = presentationStrategy.ScoreValueStrategy(_treatmentScore);

            // Added after the score update, so the slot stores the post-dose score.
            treatmentStoryModel.AddTreatmentSlot(argMedicine, this, scoreDelta, argUsedByPatient);

            if (scoreChanged != null)
            {
                OnScoreValueDelta?.Invoke(scoreChanged.Value);
            }

            if (scoreValue != null)
            {
                OnScoreChanged?.Invoke(scoreValue.Value);
            }

            OnMedicineUsed?.Invoke(argMedicine);

            DesignEvent analyticsEvent = new DesignEvent($"Day {globalGameVariablesModule.GetCurrentDay()}", "Use", "Medicine", argMedicine.ToString()) { Value = argMedicine.Amount };
            analyticsGameModule.CollectEvent(analyticsEvent);

            return;
            
            // A local function shared by both non-priest branches; it replaces the captured
            // scoreDelta instead of adding to it.
            void ApplyAllergies()
            {
                if (TreatmentModule.ApplyAllergies(patientModel, argMedicine, out float hugeScoreDelta))
                {
                    DesignEvent designEvent = new DesignEvent($"Day {globalGameVariablesModule.GetCurrentDay()}", "Mistake", "Allergy");
                    analyticsGameModule.CollectEvent(designEvent);
                    scoreDelta = hugeScoreDelta;
                }
            }
        }
        
        /// <summary>
        /// Returns (money, reputation). An override that returns true wins; otherwise money comes
        /// from TreatmentModule's reward table, and reputation is derived from that money, or is 0
        /// without reputation parameters.
        /// </summary>
        public virtual (int, int) GetTreatmentIncome()
        {
            if (treatmentOverride != null && treatmentOverride.GetTreatmentIncome(this, out int moneyIncome, out int reputationIncome))
            {
                return new ValueTuple<int, int>(moneyIncome, reputationIncome);
            }
            
            TreatmentModule treatmentModule = GameModulesHandler.GameModules.GetModule<TreatmentModule>();

            moneyIncome = treatmentModule.GetTreatmentReward(_treatmentScore);
            if (treatmentModule.ReputationTreatmentParameters == null)
            {
                reputationIncome = 0;
            }
            else
            {
                reputationIncome = treatmentModule.ReputationTreatmentParameters.GetReputationIncome(moneyIncome);
            }

            return new ValueTuple<int, int>(moneyIncome, reputationIncome);
        }
        
        /// <summary>
        /// A non-null override value wins; otherwise the clamped score is mapped through the
        /// reputation parameters, or 0 is returned when there are none.
        /// </summary>
        public virtual float GetTreatmentReputation()
        {
            if (treatmentOverride != null && treatmentOverride.GetReputation(this) is { } outcome)
            {
                return outcome;
            }
            
            ReputationTreatmentParameters parameters = GameModulesHandler.GameModules.GetModule<TreatmentModule>().ReputationTreatmentParameters;

            if (parameters == null)
            {
                return 0;
            }

            float actualScore = Mathf.Clamp(_treatmentScore, -3, 3);
            
            return parameters.GetReputationChangeByTreatmentScore(actualScore);
        }

        /// <summary>
        /// Adds straight to the raw score, skipping the ±1000 outcomes, story slots and
        /// presentation strategy, and fires OnDead at -3 or below.
        /// </summary>
        public void Editor_AddScore(float score)
        {
            _treatmentScore += score;
            OnScoreValueDelta?.Invoke(score);
            OnScoreChanged?.Invoke(_treatmentScore);

            if (_treatmentScore <= -3)
            {
                OnDead?.Invoke();
            }
        }

        public void Editor_PrintIllness()
        {
            Debug.Log($"{_illness}");
        }
    }
    
    /// <summary>
    /// The category and value are serialized; a value above 5 counts as a high dose.
    /// </summary>
    [Serializable]
    public class Illness
    {
        public bool canUseAnyMedicine;
        public List<Symptom> symptoms = new List<Symptom>();
        
        [SerializeField] private IllnessCategory category;
        [SerializeField] private int value;

        public Illness(IllnessCategory argCategory, int argValue)
        {
            category = argCategory;
            value = argValue;
        }

        /// <summary>
        /// The copy gets its own symptom list, so adding to the clone leaves the original list
        /// unchanged; the Symptom objects themselves are shared.
        /// </summary>
        public Illness Clone()
        {
            return new Illness(this.category, this.value)
            {
                canUseAnyMedicine = this.canUseAnyMedicine,
                symptoms = new List<Symptom>(this.symptoms),
            };
        }

        /// <summary>
        /// Appends the generated symptoms instead of replacing them; fishman patients use the
        /// fishman module's generator.
        /// </summary>
        public void SetSymptoms(Difficulty argDifficulty, PatientModel patientModel)
        {
            if (!patientModel.IsFishman)
            {
                var symptomsGeneratorGameModule = GameModulesHandler.GameModules.GetModule<SymptomsGenerationModule>();
                symptoms.AddRange(symptomsGeneratorGameModule.GenerateSymptoms(this, argDifficulty));
            }
            else
            {
                symptoms.AddRange(GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>().GenerateSymptoms(this, argDifficulty, patientModel));
            }
        }

        /// <summary>
        /// Gets first symptom with matching type
        /// </summary>
        /// <typeparam name="T">Type of symptom</typeparam>
        public bool TryGetSymptom<T>(out T outSymptom) where T : Symptom
        {
            // Returns false, with a null result, when no symptom of type T is present.
            outSymptom = symptoms.FirstOrDefault(x => x is T) as T;
            return outSymptom != null;
        }

        public IllnessCategory Category => category;
        public int Value => value;
        public IllnessHealthType HealthType => category.IllnessHealthType;

        public IllnessDose Dose
        {
            get
            {
                // For example, a value of 6 is High and a value of 5 is Low.
                if (value > 5)
                {
                    return IllnessDose.High;
                }
                
                return IllnessDose.Low;
            }
        }

        public override string ToString()
        {
            return $"{category.name}:{value}";
        }
    }

    /// <summary>
    /// A record of one dose: the medicine, its delta, the score after it, and the syringe that was
    /// active when the slot was built.
    /// </summary>
    public class TreatmentSlot
    {
        public readonly Syringe usedSyringe;
        public readonly bool isUsedByPatient;
        public readonly Medicine medicine;
        public readonly float scoreDelta;
        public readonly float score;
        public readonly List<SlotMedicine> slotMedicines = new List<SlotMedicine>();

        public TreatmentSlot(Medicine argMedicine, float argDelta, float argTotalScore, bool argUsedByPatient)
        {
            this.medicine = argMedicine;
            this.scoreDelta = argDelta;
            this.score = argTotalScore;
            isUsedByPatient = argUsedByPatient;

            SyringeModule syringeModule = GameModulesHandler.GameModules.GetModule<SyringeModule>();

            // Read at construction, so this is null if no syringe is active at that moment.
            usedSyringe = syringeModule.ActiveSyringe;
        }

        public void AddUsedMedicine(Medicine argMedicineToAdd, float argMedicineDelta)
        {
            slotMedicines.Add(new SlotMedicine(argMedicineToAdd, argMedicineDelta));
        }

        /// <summary>
        /// One component medicine of a slot, with its own separately computed score.
        /// </summary>
        public class SlotMedicine
        {
            public readonly Medicine medicine;
            public readonly float scoreDelta;
            
            public SlotMedicine(Medicine argMedicine, float argScoreDelta)
            {
                medicine = argMedicine;
                scoreDelta = argScoreDelta;
            }
        }
    }
}
