/*
 * Holds a candidate humor, made of an illness category and a symptom value, and the rules that
 * remove candidates based on a treatment slot's outcome. The main-medicine rule places the
 * medicine and each candidate on one wheel of categories times values. It measures their distance
 * with CircleNumericDistance and drops candidates that fall outside the band configured for the
 * slot medicine's clamped score delta. The dose rule splits candidates at value 5 by dose and
 * score sign. The colour rule matches colour medicines but removes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MiteZa;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using Object = UnityEngine.Object;

namespace TrustYourDoctor.Runtime.HumorsDevice
{
    [Serializable]
    public class PossibleHumor
    {
        public IllnessCategory illnessCategory;
        public int value;
        /// <summary>
        /// Distance written by the main-medicine rule on its latest run; it stays 0 until that rule
        /// has processed this candidate.
        /// </summary>
        public int lastDistance;

        public PossibleHumor(IllnessCategory argIllnessCategory, int argValue)
        {
            illnessCategory = argIllnessCategory;
            value = argValue;
        }

        public override string ToString()
        {
            return $"{illnessCategory.itemName.key}:{value} - {lastDistance}";
        }
    }
    
    public class MainMedicinePossibilityCalculation : IPossibilityCalculation
    {
        public bool MustCalculate(TreatmentSlot argTreatment)
        {
            var medicine = argTreatment.medicine;
            return medicine is MainMedicine or MixedMedicine;
        }

        public void CalculatePossibleHumors(TreatmentSlot argTreatment, ref List<PossibleHumor> possibleHumors)
        {
            var medicine = argTreatment.medicine;
            if (medicine is MainMedicine == false && medicine is MixedMedicine == false)
            {
                return;
            }
            
            // Removals are collected and applied after the loops, because removing from the list
            // while enumerating it would throw; the set also ignores duplicates when several main
            // medicines reject the same candidate.
            HashSet<PossibleHumor> humorsToRemove = new HashSet<PossibleHumor>();
            foreach (var slotMedicine in argTreatment.slotMedicines)
            {
                // Each main medicine in the slot filters independently, and candidates already
                // queued for removal are still measured against later ones.
                if (slotMedicine.medicine is not MainMedicine main)
                    continue;
                
                TreatmentParameter treatmentParameters =
                    GameModulesHandler.GameModules.GetModule<TreatmentModule>().TreatmentParameters;
                // Total wheel positions; for example, a maximum of 10 with 4 categories gives 40.
                int maxWheelMagnitude = treatmentParameters.maxSymptomValue * treatmentParameters.medicineCategories.Length;
                // Picks the first configured band whose score is within 0.1 of the delta clamped
                // to [-3, 3]; for example, a delta of 5 is treated as 3. First throws if no band
                // matches.
                var scoreScale = treatmentParameters.mainMedicineScores.First(
                        x => Math.Abs(x.score - Mathf.Clamp(slotMedicine.scoreDelta, -3, 3)) < 0.1f);

                foreach (var possibleHumor in possibleHumors)
                {
                    // Wheel position is category Id times maximum plus value; for example, Id 2,
                    // value 4 and maximum 10 give 24.
                    int mainWheelValue = main.illnessCategory.Id * treatmentParameters.maxSymptomValue + main.value;
                    int humorValue = possibleHumor.illnessCategory.Id * treatmentParameters.maxSymptomValue + possibleHumor.value;
                    int distance = Evdevel.Extensions.NumericExtensions.CircleNumericDistance(mainWheelValue, humorValue, maxWheelMagnitude);
                    // A candidate survives only when minValueDistance <= distance <
                    // maxValueDistance; for example, a band of 2 to 5 keeps distances 2, 3 and 4.
                    if (distance >= scoreScale.maxValueDistance ||
                        distance < scoreScale.minValueDistance)
                    {
                        humorsToRemove.Add(possibleHumor);
                    }
                    
                    // Recorded for every candidate, including rejected ones; with several main
                    // medicines, the last one's distance is what remains.
                    possibleHumor.lastDistance = distance;
                }
            }
            
            Debug.Log(humorsToRemove.Count);
            foreach (var possibleHumor in humorsToRemove)
            {
                possibleHumors.Remove(possibleHumor);
            }
        }
    }
    
    /// <summary>
    /// Removes candidates by value alone, ignoring category; it is not in the model's registered
    /// list.
    /// </summary>
    public class DoseMedicinePossibilityCalculation : IPossibilityCalculation
    {
        public bool MustCalculate(TreatmentSlot argTreatment)
        {
            return argTreatment.medicine is ParityMedicine;
        }

        public void CalculatePossibleHumors(TreatmentSlot argTreatment, ref List<PossibleHumor> possibleHumors)
        {
            if(argTreatment.medicine is not ParityMedicine parity)
                return;
            
            if (parity.dose == IllnessDose.High)
            {
                // For a high dose, a positive slot delta keeps values above 5; a zero or negative
                // delta keeps values of 5 and below.
                if (argTreatment.scoreDelta > 0)
                {
                    possibleHumors.Remove(x => x.value <= 5);
                }
                else
                {
                    possibleHumors.Remove(x => x.value > 5);
                }
            }
            
            if (parity.dose == IllnessDose.Low)
            {
                // For a low dose the split is reversed: a positive delta keeps values of 5 and
                // below, otherwise values above 5 are kept.
                if (argTreatment.scoreDelta > 0)
                {
                    possibleHumors.Remove(x => x.value > 5);
                }
                else
                {
                    possibleHumors.Remove(x => x.value <= 5);
                }
            }
        }
    }
    
    public class IllnessTypeMedicinePossibilityCalculation : IPossibilityCalculation
    {
        public bool MustCalculate(TreatmentSlot argTreatment)
        {
            return argTreatment.medicine is ColorMedicine;
        }

        public void CalculatePossibleHumors(TreatmentSlot argTreatment, ref List<PossibleHumor> possibleHumors)
        {
        }
    }
}
