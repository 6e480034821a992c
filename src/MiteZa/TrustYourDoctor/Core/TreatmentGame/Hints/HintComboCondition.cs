/*
 * Decides whether a hint combo may be used for an illness. The base class runs a subclass's test
 * and can flip its result. The symptom checks look for a symptom type on the illness. The item
 * check ignores the illness and looks in the doctor's inventory.
 */
using System;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints
{
    [Serializable]
    public abstract class HintComboCondition
    {
        public bool invertResult;
        protected abstract bool Evaluate_Internal(Illness argIllness);

        public bool Evaluate(Illness argIllness)
        {
            bool conditionMet = Evaluate_Internal(argIllness);
            // Works as an exclusive-or. With invertResult off the test result passes through
            // unchanged. With it on, the result is negated, so a "has symptom" test becomes "lacks
            // symptom".
            return !(invertResult == conditionMet);
        }
    }

    public sealed class HasPhysicalSymptom : HintComboCondition
    {
        protected override bool Evaluate_Internal(Illness argIllness)
        {
            return argIllness.TryGetSymptom<PhysicalSymptom>(out _);
        }
    }
    public sealed class HasDialogueSymptom : HintComboCondition
    {
        protected override bool Evaluate_Internal(Illness argIllness)
        {
            return argIllness.TryGetSymptom<DialogueSymptom>(out _);
        }
    }

    public sealed class HasToolSymptom : HintComboCondition
    {
        protected override bool Evaluate_Internal(Illness argIllness)
        {
            // Either of the two tool symptom types is enough.
            return argIllness.TryGetSymptom<MagnifiedViewSymptom>(out _) ||
                   argIllness.TryGetSymptom<StethoscopeSymptom>(out _);
        }
    }
        
    [Serializable]
    public sealed class HasItemSymptom : HintComboCondition
    {
        [SerializeField] private GameItemInfo itemInfo;
        protected override bool Evaluate_Internal(Illness argIllness)
        {
            // Depends only on whether the doctor's inventory holds itemInfo's key. Two illnesses
            // always get the same answer at the same moment.
            return GameInventories.Instance.doctorItems.HasItem(itemInfo.itemKey);
        }
    }
}
