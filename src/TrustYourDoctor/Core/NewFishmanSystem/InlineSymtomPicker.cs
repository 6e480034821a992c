/*
 * Symptom picker configured inline as an ordered list of entries. Each entry holds candidate
 * symptoms and conditions on the illness. The first entry whose conditions all pass supplies one
 * random symptom. Helpers expose the entries to UI code as DTOs and as condition keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using Symptom = TrustYourDoctor.Core.Symptoms.Symptom;
namespace TrustYourDoctor.Core.NewFishmanSystem
{
    [Serializable]
    public class InlineSymtomPicker : SymptomPicker
    {
        [SerializeField] private SymptomForFishman[] symptomsData;
        public override Symptom GetSymptom(Illness argIllness)
        {
            // Returns null when no entry matches. GenerateSymptoms filters those nulls out.
            // Because the first match wins, more specific entries must come before general ones.
            return symptomsData.
                FirstOrDefault(s => s.Evaluate(argIllness))?.RandomSymptom();
        }
        
        /// <summary>
        /// The selector may return null to skip an entry. Results are concatenated in entry order.
        /// </summary>
        public List<SymptomDtoForUI> GetSymptomDtoForUi(Func<SymptomForFishman, SymptomDtoForUI[]> argConditionSelector)
        {
            var result = new List<SymptomDtoForUI>();
            foreach (var symptom in symptomsData)
            {
                SymptomDtoForUI[] dtoForUIS = argConditionSelector(symptom);

                if(dtoForUIS == null)
                    continue;
                
                result.AddRange(dtoForUIS);
            }

            return result;
        }
        
        public override bool Available()
        {
            return true;
        }
    }
    
    [Serializable]
    public class SymptomForFishman
    {
        [SerializeField] public Symptom[] symptoms;
        [SerializeField] public PolymorphList<SymptomPickCondition> conditions = new PolymorphList<SymptomPickCondition>();
        public bool Evaluate(Illness argIllness)
        {
            // All returns true for an empty condition list, so an entry with no conditions matches
            // any illness and works as a catch-all when placed last.
            return conditions.All(c => c.Evaluate(argIllness));
        }
        public Symptom RandomSymptom()
        {
            return symptoms.TryRandomElement();
        }
        /// <summary>
        /// Each condition becomes a pair. innerKey is true for a category name key or a "Medicine/"
        /// path, and false for a literal range such as "2-7". Condition types not listed here add
        /// nothing.
        /// </summary>
        public List<(bool innerKey, string key)> GetConditionKeys()
        {
            var conditionKeys = new List<(bool innerKey, string key)>();
            foreach (var condition in conditions)
            {
                switch (condition)
                {
                    case CategorySymptomPickCondition pickColorAndName:
                        conditionKeys.Add((true, pickColorAndName.category.itemName.key));
                        break;
                    case HealthTypeSymptomPickCondition pickSpecifiedType:
                        conditionKeys.Add((true, $"Medicine/{pickSpecifiedType.healthType}"));
                        break;
                    case DoseSymptomPickCondition pickSpecifiedDose:
                        conditionKeys.Add((true, $"Medicine/{pickSpecifiedDose.dose}"));
                        break;
                    case DoseRangeSymptomPickCondition doseRange:
                        int min = doseRange.minInclusive;
                        int max = doseRange.maxInclusive;
                        conditionKeys.Add((false, $"{min}-{max}"));
                        break;
                }
            }

            return conditionKeys;
        }
    }
}
