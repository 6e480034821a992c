/*
 * Codex block tied to one illness category chosen in the inspector. The codex widget calls Is to
 * find the block for a category and AddSymptom to append a localized symptom entry into its
 * container.
 */
using MiteZa.Core.Localization;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI
{
    public class FishmanConcreteCategorySymptomBlock : MonoBehaviour
    {
        [SerializeField] private IllnessCategory illnessCategory;
        [SerializeField] private LocalizedText symptomTextTemplate;
        [SerializeField] private RectTransform symptomsContainer;

        public bool Is(IllnessCategory argIllnessCategory)
        {
            return illnessCategory == argIllnessCategory;
        }

        public void AddSymptom(Symptom argSymptom)
        {
            // Each call adds a new instance; this class never clears earlier entries.
            var instance = Instantiate(symptomTextTemplate, symptomsContainer);
            instance.gameObject.SetActive(true);
            instance.SetField(argSymptom.SymptomName);
        }
    }
}
