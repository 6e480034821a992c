/*
 * Selector that keeps only stethoscope symptoms that also have an icon and makes one icon entry
 * for each. Each entry carries the group's condition keys as its text, mirroring the
 * physical-and-magnifier selector.
 */
using System.Collections.Generic;
using System.Linq;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.Symptoms;

namespace TrustYourDoctor.Runtime.UI
{
    [System.Serializable]
    public class JustStethoscopeSymptoms : SymptomsSelector
    {
        public override System.Func<SymptomForFishman, SymptomDtoForUI[]> GetFunc()
        {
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
                // Both tests must pass. A group with two stethoscope symptoms that have icons and
                // one other symptom yields two entries; a group with no match yields an empty
                // array.
                if (symptom is not IWithIcon withIcon || symptom is not StethoscopeSymptom) continue;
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
