/*
 * Picks a symptom to show for an illness from three tables held in a ScriptableObject: one keyed
 * by illness category, one by ranges of illness value, and one by tool eligibility. Each Try
 * method returns true together with a symptom, or false with null. Tool symptoms are further
 * limited by the global game flags "MagnifierSymptoms" and "StethoscopeSymptoms", so only
 * stethoscope or magnified-view symptoms whose flag is set can be returned.
 */
using MiteZa.Extensions;
using MiteZa.GameModules;
using System;
using System.Collections.Generic;
using System.Linq;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [CreateAssetMenu(fileName = "New SymptomsDatabase", menuName = "TrustYourDoctor/Treatment/Symptoms Database")]
    public class SymptomsDatabase : ScriptableObject
    {
        public IllnessCategorySymptom[] illnessCategorySymptoms = new IllnessCategorySymptom[0];
        public PhysicalSymptoms[] physicalSymptoms = new PhysicalSymptoms[0];
        public ToolSymptoms[] toolSymptoms = new ToolSymptoms[0];

        /// <summary>
        /// Takes the first entry whose category equals the illness's category and picks a random
        /// symptom from it; no such entry gives false.
        /// </summary>
        public bool TryGetIllnessCategorySymptom(Illness argIllness, out Symptom outSymptom)
        {
            outSymptom = null;
            var symptoms = illnessCategorySymptoms
                .FirstOrDefault(x => x.argIllnessCategory == argIllness.Category);
            outSymptom = symptoms?.symptoms.GetRandom();
            return outSymptom != null;
        }

        /// <summary>
        /// Ranges are inclusive and scanned in array order, so overlaps go to the earlier entry:
        /// with ranges 0–5 and 5–10, a value of 5 uses the first.
        /// </summary>
        public bool TryGetPhysicalSymptom(Illness argIllness, out Symptom outSymptom)
        {
            outSymptom = null;
            var symptoms = physicalSymptoms
                .FirstOrDefault(x => argIllness.Value >= x.minValue && argIllness.Value <= x.maxValue);
            outSymptom = symptoms?.symptoms.GetRandom();
            return outSymptom != null;
        }

        public bool TryGetToolSymptom(Illness argIllness, out Symptom outSymptom)
        {
            outSymptom = null;

            var symptoms = toolSymptoms.Where(x => x.IsEligibleForIllness(argIllness)).ToArray();

            // Returns before the game variables are read when no entry is eligible.
            if (symptoms.IsNullOrEmpty())
            {
                outSymptom = null;
                return false;
            }

            var gameVariables = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            var magnifierFlag = gameVariables.HasFlags(new[] { "MagnifierSymptoms" });
            var stethoscopeFlag = gameVariables.HasFlags(new[] { "StethoscopeSymptoms" });

            // Only the order of the entries is shuffled; the symptoms inside each entry are still
            // scanned in list order.
            symptoms.ShuffleInPlace();

            foreach (var sym in symptoms)
            {
                foreach (var s in sym.symptoms)
                {
                    // The two case labels share one body. A symptom of any other type is skipped,
                    // as is a stethoscope or magnifier symptom whose flag is off.
                    switch (s)
                    {
                        case StethoscopeSymptom when stethoscopeFlag:
                        case MagnifiedViewSymptom when magnifierFlag:
                            outSymptom = s;
                            return true;
                    }
                }
            }

            outSymptom = null;
            return false;
        }
    }

    [Serializable]
    public sealed class IllnessCategorySymptom
    {
        /// <summary>
        /// Matched against Illness.Category by TryGetIllnessCategorySymptom.
        /// </summary>
        public IllnessCategory argIllnessCategory;
        public List<Symptom> symptoms;
    }

    [Serializable]
    public sealed class PhysicalSymptoms
    {
        /// <summary>
        /// Inclusive lower bound on Illness.Value; maxValue is the inclusive upper bound.
        /// </summary>
        public int        minValue;
        public int        maxValue;
        public List<Symptom> symptoms;
    }

    [Serializable]
    public sealed class ToolSymptoms
    {
        public List<Symptom> symptoms;

        /// <summary>
        /// SerializeReference lets Unity store whichever ToolMedicine subclass is assigned, not
        /// only the abstract base.
        /// </summary>
        [SerializeReference, PolymorphEditor]
        public ToolMedicine toolMedicine;

        /// <summary>
        /// Gives "NULL" without a tool; otherwise the first symptom's text, or "No symp", followed
        /// by the tool's key.
        /// </summary>
        public override string ToString()
        {
            if (toolMedicine == null) return "NULL";

            var localeString = $"{(symptoms.IsNullOrEmpty() ? "No symp" : symptoms[0]?.ToString())} {toolMedicine.GetKey()}";

            return localeString;
        }

        /// <summary>
        /// A null or unrecognized toolMedicine is never eligible.
        /// </summary>
        public bool IsEligibleForIllness(Illness illness)
        {
            switch (toolMedicine)
            {
                case CategoryToolMedicine categoryTool:
                    return illness.Category == categoryTool.illnessCategory;
                
                case HealthTypeToolMedicine healthTypeTool:
                    return illness.Category.IllnessHealthType == healthTypeTool.healthType;
                
                // The split is at 5: CureDose matches values of 5 or less, and any other dose
                // matches values above 5, so 5 counts as cure and 6 does not.
                case DoseToolMedicine doseTool:
                    return doseTool.dose == IllnessDose.CureDose 
                           ? illness.Value <= 5 
                           : illness.Value > 5;
            }

            return false;
        }

        [Serializable]
        public abstract class ToolMedicine
        {
            public abstract string GetKey();
        }

        public class CategoryToolMedicine : ToolMedicine
        {
            public IllnessCategory illnessCategory;

            public override string GetKey()
            {
                return illnessCategory.itemName.key;
            }
        }

        public class HealthTypeToolMedicine : ToolMedicine
        {
            public IllnessHealthType healthType;

            public override string GetKey()
            {
                return $"Medicine/{healthType}";
            }
        }

        public class DoseToolMedicine : ToolMedicine
        {
            public IllnessDose dose;

            public override string GetKey()
            {
                return $"Medicine/{dose}";
            }
        }
    }
}
