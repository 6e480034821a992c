/*
 * Base for selectors, chosen in the inspector, that map a fishman symptom group to UI entries. It
 * also defines a selector for groups whose conditions are all category conditions, which makes one
 * category entry per dialogue symptom, keyed by the symptom's name.
 */
using System.Collections.Generic;
using System.Linq;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.Symptoms;

namespace TrustYourDoctor.Runtime.UI
{
    [System.Serializable]
    public abstract class SymptomsSelector
    {
        /// <summary>
        /// The collector calls this once per inline picker and hands the mapping to that picker.
        /// </summary>
        public abstract System.Func<SymptomForFishman, SymptomDtoForUI[]> GetFunc();
    }

    [System.Serializable]
    public class JustCategorySymptomSymptomsSelector : SymptomsSelector
    {
        public override System.Func<SymptomForFishman, SymptomDtoForUI[]> GetFunc()
        {
            return Func;

            SymptomDtoForUI[] Func(SymptomForFishman symptomForFishman)
            {
                // A group with any other kind of condition returns null, not an empty array. All
                // is true for an empty condition list, so such a group passes with a null
                // category.
                if (!symptomForFishman.conditions.All(x => x is CategorySymptomPickCondition))
                    return null;

                // Only the first condition's category is used: conditions for categories A then B
                // tag every entry with A.
                var category = (symptomForFishman.conditions.FirstOrDefault() as CategorySymptomPickCondition)?.category;

                return CreateArray(symptomForFishman.symptoms, category);
            }
        }

        private static SymptomDtoForUI[] CreateArray(IEnumerable<Symptom> argSymptoms, MiteZa.TrustYourDoctor.Core.TreatmentGame.IllnessCategory category)
        {
            List<SymptomDtoForUI> result = new();

            foreach (var symptom in argSymptoms)
            {
                // Symptoms that are not dialogue symptoms are dropped.
                if(symptom is DialogueSymptom)
                {
                    var cell = new IllnessCategorySymptomDtoForUI(category, symptom);
                    // The single text part is the name's key flagged for translation, so Text
                    // shows the translated symptom name.
                    cell.SetConditionTexts(new() { (true, symptom.SymptomName.key) });
                    result.Add(cell);
                }
            }

            return result.ToArray();
        }
    }
}
