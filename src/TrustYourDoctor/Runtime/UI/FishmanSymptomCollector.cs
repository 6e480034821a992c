/*
 * Serializable helper that walks generation rules and gathers UI entries from their inline symptom
 * pickers. The selector chosen in the inspector decides which symptoms become entries and what
 * they contain.
 */
using System.Collections.Generic;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.NewFishmanSystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI
{
    [System.Serializable]
    public class FishmanSymptomCollector
    {
        [SerializeField] [PolymorphEditor] [SerializeReference]
        private SymptomsSelector conditionSelector;

        /// <summary>
        /// Results build up across calls, because CollectSymptoms only appends and nothing here
        /// clears the list.
        /// </summary>
        public readonly List<SymptomDtoForUI> symptomDtoForUis = new();

        public void CollectSymptoms(params GenerationRule[] possibleGenerationRules)
        {
            // With no selector assigned, nothing is collected and the list stays empty.
            if (conditionSelector == null) return;

            foreach (var generationRule in possibleGenerationRules)
            {
                foreach (var symptomPicker in generationRule.symptomPickers)
                {
                    // Only inline pickers contribute; other picker kinds are skipped.
                    if (symptomPicker is InlineSymtomPicker inlineSymtomPicker)
                        symptomDtoForUis.AddRange(inlineSymtomPicker.GetSymptomDtoForUi(conditionSelector.GetFunc()));
                }
            }
        }
    }
}
