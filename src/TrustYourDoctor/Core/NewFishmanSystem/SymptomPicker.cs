/*
 * Conditions that check one property of an illness. SymptomForFishman combines them so that all
 * must pass before a symptom entry applies.
 */
using TrustYourDoctor.Core.Symptoms;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using System;
using UnityEngine;

namespace TrustYourDoctor.Core.NewFishmanSystem
{
    [Serializable]
    public abstract class SymptomPickCondition
    {
        public abstract bool Evaluate(Illness argIllenss);
    }
    [Serializable]
    public class CategorySymptomPickCondition : SymptomPickCondition
    {
        [SerializeField] public IllnessCategory category;

        public override bool Evaluate(Illness argIllenss)
        {
            return argIllenss.Category == category;
        }
    }
    [Serializable]
    public class HealthTypeSymptomPickCondition : SymptomPickCondition
    {
        [SerializeField] public IllnessHealthType healthType;

        public override bool Evaluate(Illness argIllenss)
        {
            return argIllenss.HealthType == healthType;
        }
    }
    [Serializable]
    public class DoseSymptomPickCondition : SymptomPickCondition
    {
        [SerializeField] public IllnessDose dose;
        public override bool Evaluate(Illness argIllenss)
        {
            // Low means a Value of at most 5, and any other dose means above 5. For example, Value
            // 5 matches Low, and Value 6 matches the other doses.
            return dose == IllnessDose.Low? argIllenss.Value <= 5:argIllenss.Value > 5;
        }
    }

    [Serializable]
    public class DoseRangeSymptomPickCondition : SymptomPickCondition
    {
        [SerializeField] public int minInclusive;
        [SerializeField] public int maxInclusive;
        public override bool Evaluate(Illness argIllenss)
        {
            // Both bounds are inclusive. With min 3 and max 5, the values 3, 4 and 5 match; a min
            // greater than the max matches nothing.
            return argIllenss.Value >= minInclusive && argIllenss.Value <= maxInclusive;
        }
    }
}
