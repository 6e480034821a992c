/*
 * Maps a treatment score to a status key and localized text. It also checks whether a visitor
 * process holds a patient and picks an illness generator based on the inventory. Score mapping
 * truncates the score toward zero, then treats 3 and above and -3 and below as the two end states.
 */
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.PatientAcceptance;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public static class TreatmentUtils
    {
        /// <summary>
        /// Null-safe. A null process or a non-patient visitor returns false with a null out value.
        /// </summary>
        public static bool IsPatient(this VisitorProcess argProcess, out PatientModel outPatientModel)
        {
            if (argProcess != null)
            {
                if (argProcess.Visitor is PatientModel patientModel)
                {
                    outPatientModel = patientModel;
                    return true;
                }
            }
            outPatientModel = null;
            return false;
        }

        public static string TreatmentScoreAsText(in float argTreatmentScore)
        {
            return GameModulesHandler.GlobalModules.GetModule<LocalizationModule>()
                .GetTranslation(TreatmentScoreAsLocalizationKey(in argTreatmentScore));
        }

        
        public static string TreatmentScoreAsLocalizationKey(in float argTreatmentScore)
        {
            return "Treatment/" + TreatmentScoreAsKey(in argTreatmentScore);
        }
        
        public static string TreatmentScoreAsLocalizationKeyForTachometer(in float argTreatmentScore)
        {
            // Only Death-range scores use the Tachometer prefix. Every other score uses the same
            // key as TreatmentScoreAsLocalizationKey.
            if (argTreatmentScore <= -3)
            {
                return "Tachometer/" + TreatmentScoreAsKey(in argTreatmentScore);
            }

            return "Treatment/" + TreatmentScoreAsKey(in argTreatmentScore);
        }

        public static string TreatmentScoreAsKey(in float argTreatmentScore)
        {
            // The cast truncates toward zero. 2.9 gives PartiallyHealed, -2.9 gives VerySick, and
            // -0.5 gives FeelingBad.
            int roundedScore = (int)argTreatmentScore;
            if (roundedScore >= 3)
            {
                return "FullyHealed";
            }
            if (roundedScore <= -3)
            {
                return "Death";
            }

            switch (roundedScore)
            {
                case 2:
                return "PartiallyHealed";
                case 1:
                return "FeelingBetter";
                case 0:
                return "FeelingBad";
                case -1:
                return "Sick";
                case -2:
                return "VerySick";
            }

            return "";
        }
        
        public static LocalizedField TreatmentScoreAsLocalizedField(in float argTreatmentScore)
        {
            return new LocalizedField { key = TreatmentScoreAsLocalizationKey(in argTreatmentScore) };
        }

        public static IIllnessGenerationStrategy GetIllnessGenerator(Difficulty argDifficulty)
        {
            bool containsSyringe;
            // Checks the inventory for the same "big_syringe" key that the slot view checks before
            // showing doses. Without it, the concrete-dose generator is built with 4.
            containsSyringe = GameInventories.Instance.TryGetGameItem("big_syringe", out var syringe);
            IIllnessGenerationStrategy result;
            if(!containsSyringe)
                result = new ConcreteDoseIllnessGenerator(argDifficulty, 4);
            else
                result = new IllnessGenerator(argDifficulty);
            return result;
        }
    }
}
