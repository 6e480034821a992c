/*
 * Implements ITreatmentOverride for special patients. Each class replaces some of the following:
 * the score change per medicine, the reputation change, the income, and whether restrictions and
 * allergies apply. Several classes start from medicine.GetTreatmentScore and reshape that delta.
 * Others ignore the medicine except for checking for panacea. Module lookups through
 * GameModulesHandler happen at call or construction time, so those modules must already be
 * registered.
 */
using System;
using System.Diagnostics;
using TrustYourDoctor.Core.NewFishmanSystem;
using MiteZa.GameModules;
using Debug = UnityEngine.Debug;
using MiteZa.TrustYourDoctor;
using System.Linq;
using MiteZa.Core;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Reputation;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame.Overrides
{
    public class DrugAddictTreatmentOverride : ITreatmentOverride
    {
        IllnessCategory addiction;
        public bool ApplyRestrictions => false;
        public bool ApplyAllergies => false;
        /// <summary>
        /// Serializable pairing of candidate addiction categories with a response database, kept as
        /// configuration data.
        /// </summary>
        [Serializable]
        public class AddictionData
        {
            [SerializeField] public IllnessCategory[] possibleAddictions;
            [SerializeField] public TreatmentResponseDatabase responseDatabase;
        }
        public readonly TreatmentResponseDatabase CustomTreatmentResponse;
        public DrugAddictTreatmentOverride(IllnessCategory addiction, TreatmentResponseDatabase responses)
        {
            this.addiction = addiction;
            CustomTreatmentResponse = responses;
        }

        public float? GetTreatmentScoreDelta(TreatmentModel treatmentModel, Medicine medicine)
        {
            // Once the score reaches 3, every further medicine changes nothing.
            if (treatmentModel.TreatmentScore >= 3)
            {
                //Patient must not become flawless.
                return 0;
            }
            // Only main medicines count. Every other kind of medicine gives 0.
            if (medicine is not MainMedicine main)
                return 0;
            // Treats the addiction's category as the helpful medicine. A dose of value 4 gives
            // (4-1)/3+1 = 2, so +2 when the category matches and -2 otherwise. Value 1 gives ±1.
            return (main.illnessCategory == addiction ? 1 : -1) * ((main.value - 1) / 3 + 1);

        }
        public float? GetReputation(TreatmentModel treatmentModel)
        {
            var parameters = GameModulesHandler.GameModules.GetModule<TreatmentModule>().ReputationTreatmentParameters;
            if (parameters == null)
            {
                return 0;
            }

            // Clamp the score to be between -3 and 3
            float clampedScore = Mathf.Clamp(treatmentModel.TreatmentScore, -3, 3);
            // Reputation moves opposite to the usual table. For example, a score of 5 is clamped
            // to 3, and the table value for 3 is returned negated.
            return -parameters.GetReputationChangeByTreatmentScore(clampedScore);
        }

        public bool GetTreatmentIncome(TreatmentModel treatmentModel, out int baseIncome, out int reputationIncome)
        {
            reputationIncome = 0;
            // Income is always reported as overridden. A dead patient earns no base income, and
            // reputation income is always 0.
            baseIncome = treatmentModel.IsDead ? 0 : GameModulesHandler.GameModules.GetModule<TreatmentModule>().GetTreatmentReward(treatmentModel.TreatmentScore);
            return true;
        }
    }
    /// <summary>
    /// Makes treatment inert. Every medicine changes the score by 0, reputation by 0, and income is
    /// overridden to zero.
    /// </summary>
    public class IneffectiveTreatmentOverride : ITreatmentOverride
    {
        public bool ApplyRestrictions => false;
        public bool ApplyAllergies => false;

        public float? GetReputation(TreatmentModel treatmentModel)
        {
            return 0;
        }

        public bool GetTreatmentIncome(TreatmentModel treatmentModel, out int baseIncome, out int reputationIncome)
        {
            baseIncome = 0;
            reputationIncome = 0;
            return true;
        }

        public float? GetTreatmentScoreDelta(TreatmentModel treatmentModel, Medicine medicine)
        {
            return 0;
        }
    }
    /// <summary>
    /// Keeps normal scoring, restrictions and allergies, but stops negative deltas from pushing the
    /// score to -3. Reputation and income are left to the default calculation.
    /// </summary>
    public class UndyingTreatmentOverride : ITreatmentOverride
    {
        public bool ApplyRestrictions => true;
        public bool ApplyAllergies => true;

        public float? GetReputation(TreatmentModel treatmentModel)
        {
            return null;
        }

        public bool GetTreatmentIncome(TreatmentModel treatmentModel, out int baseIncome, out int reputationIncome)
        {
            baseIncome = reputationIncome = 0;
            return false;
        }

        public float? GetTreatmentScoreDelta(TreatmentModel treatmentModel, Medicine medicine)
        {
            float delta = medicine.GetTreatmentScore(treatmentModel);
            float score = treatmentModel.TreatmentScore;
            if (delta >= 0) return delta;
            // If the drop would reach -3, it is shortened so the score lands on -2. For example,
            // score -1 with delta -3 gives -4, so delta becomes -1. At score -2.5 with delta -1,
            // the adjusted 0.5 is then clamped to 0.
            if(score + delta <= -3)
                delta = -2 - score;
            return Mathf.Clamp(delta, -2, 0);
        }
    }
    //Особенности - превращается в монстра
    public class FishmanTreatmentOverride : ITreatmentOverride
    {
        /// <summary>
        /// Both values are read once in the constructor, so later changes in the fishman module do
        /// not affect this instance.
        /// </summary>
        private readonly FishmanParameter fishmanParameters;
        private readonly int fishmanTransformLevel;

        public FishmanTreatmentOverride(PatientModel patientModel)
        {
            var fishmanModule = GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>();
            fishmanParameters = fishmanModule.GetFishmanParameters(patientModel.CharacterInfo);
            fishmanTransformLevel = fishmanModule.GetTransformLevel(patientModel.CharacterInfo);
        }

        public bool ApplyRestrictions => true;
        public bool ApplyAllergies => true;

        public float? GetReputation(TreatmentModel treatmentModel)
        {
            // The score is passed in unclamped, unlike in DrugAddictTreatmentOverride.
            return fishmanParameters.GetReputationChangeByTreatmentScore(treatmentModel.TreatmentScore);
        }

        public bool GetTreatmentIncome(TreatmentModel treatmentModel, out int baseIncome, out int reputationIncome)
        {
            baseIncome = reputationIncome = 0;
            return false;
        }

        /// <summary>
        /// Positive deltas are weakened by the transform level unless a mixture is strong enough.
        /// With level 2, a delta of 3 becomes 3/3 = 1. A mixture with 3 components of positive
        /// value exceeds level 2 and keeps its full delta. Zero or negative deltas always pass
        /// through unchanged.
        /// </summary>
        public float? GetTreatmentScoreDelta(TreatmentModel treatmentModel, Medicine medicine)
        {
            float delta = medicine.GetTreatmentScore(treatmentModel);
            if (medicine is MixedMedicine mixedMedicine && mixedMedicine.medicines.Count(m => m.value > 0f) > fishmanTransformLevel)
            {
                return delta;
            }

            if (delta <= 0)
            {
                return delta;
            }

            return delta / (fishmanTransformLevel + 1);
        }
    }
    //Особенности - все лекарства дают несовместимость, кроме клина
    public class MarianneAllergyOverride : ITreatmentOverride
    {
        public bool ApplyRestrictions => false;
        public bool ApplyAllergies => false;

        public float? GetReputation(TreatmentModel treatmentModel)
        {
            return null;
        }

        public bool GetTreatmentIncome(TreatmentModel treatmentModel, out int baseIncome, out int reputationIncome)
        {
            baseIncome = reputationIncome = 0;
            return false;
        }

        /// <summary>
        /// Ignores the medicine's own score and the current score. Panacea gives 10000, and every
        /// other medicine, mixtures included, gives a flat -2.
        /// </summary>
        public float? GetTreatmentScoreDelta(TreatmentModel treatmentModel, Medicine medicine)
        {
            if (medicine is PanaceaMedicine)
                return 10000;
            return -2;
        }
    }
    
    //Сам вылечится, только на панацею стачивает.
    public class ThomasPanaceaOverride : ITreatmentOverride
    {
        public bool ApplyRestrictions => false;
        public bool ApplyAllergies => false;

        public float? GetReputation(TreatmentModel treatmentModel)
        {
            return null;
        }

        public bool GetTreatmentIncome(TreatmentModel treatmentModel, out int baseIncome, out int reputationIncome)
        {
            baseIncome = reputationIncome = 0;
            return false;
        }

        /// <summary>
        /// Panacea gives 10000. Any other medicine leaves the score unchanged.
        /// </summary>
        public float? GetTreatmentScoreDelta(TreatmentModel treatmentModel, Medicine medicine)
        {
            if (medicine is PanaceaMedicine)
                return 10000;
            return 0;
        }
    }
    
    public class FragilePatientsOverride : ITreatmentOverride
    {
        /// <summary>
        /// Overwritten on every GetTreatmentScoreDelta call, so it describes only the most recent
        /// medicine.
        /// </summary>
        public bool triggeredAllergy = false;

        public FragilePatientsOverride(PatientModel patientModel)
        {
            this.patientModel = patientModel;
        }

        public bool ApplyRestrictions => false;
        public bool ApplyAllergies => false;
        private readonly PatientModel patientModel;
        
        public float? GetReputation(TreatmentModel treatmentModel)
        {
            return null;
        }

        public bool GetTreatmentIncome(TreatmentModel treatmentModel, out int baseIncome, out int reputationIncome)
        {
            baseIncome = reputationIncome = 0;
            return false;
        }

        /// <summary>
        /// Any step that would bring the score to -1 or below becomes -100. From 0, a delta of -1
        /// gives -1, which becomes -100. From 1, a delta of -1.5 gives -0.5, which passes through
        /// as -1.5.
        /// </summary>
        public float? GetTreatmentScoreDelta(TreatmentModel treatmentModel, Medicine medicine)
        {
            float CheckDelta(float argScore, float argDelta)
            {
                if (argScore + argDelta <= -1f)
                    return -100;
                return argDelta;
            }
            float delta = medicine.GetTreatmentScore(treatmentModel);
            float allergyDelta;
            // This override reports ApplyAllergies as false and runs the allergy check itself. A
            // triggered allergy's delta replaces the medicine's delta before the threshold test.
            triggeredAllergy = TreatmentModule.ApplyAllergies(patientModel, medicine, out allergyDelta);
            if (triggeredAllergy)
                delta = allergyDelta;
            float score = treatmentModel.TreatmentScore;
            float calculatedDelta = CheckDelta(score, delta);
            // Logs on every medicine applied.
            Debug.Log($"FragilePatientsOverride: Score={score}, Delta={delta}, CalculatedDelta={calculatedDelta}");

            return calculatedDelta;
        }
    }
}
