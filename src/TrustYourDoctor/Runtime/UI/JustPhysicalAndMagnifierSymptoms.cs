/*
 * Selector that turns a fishman symptom group into one icon entry for each symptom that has an
 * icon and is not a stethoscope symptom. Each entry carries the group's condition keys as its
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.Symptoms;

namespace TrustYourDoctor.Runtime.UI
{
    [System.Serializable]
    public class JustPhysicalAndMagnifierSymptoms : SymptomsSelector
    {
        public override System.Func<SymptomForFishman, SymptomDtoForUI[]> GetFunc()
        {
            // The returned local function only forwards to the static CreateArray, so the selector
            // keeps no state.
            return Func;

            SymptomDtoForUI[] Func(SymptomForFishman symptomForFishman)
            {
                return CreateArray(symptomForFishman);
            }
        }

        private static SymptomDtoForUI[] CreateArray(SymptomForFishman argSymptomForFishman)
        {
            List<SymptomDtoForUI> result = new();

            foreach (var symptom in argSymptomForFishman.symptoms)
            {
                // Symptoms without an icon are skipped too. A group with nothing left yields an
                // empty array, not null.
                if (symptom is not IWithIcon withIcon || symptom is StethoscopeSymptom) continue;
                {
                    var cell = new SymptomDtoForUI(withIcon.Icon);
                    cell.SetConditionTexts(argSymptomForFishman.GetConditionKeys());
                    result.Add(cell);
                }
            }

            return result.ToArray();
        }
    }
}
