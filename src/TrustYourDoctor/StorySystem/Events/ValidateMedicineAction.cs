/*
 * Story actions that top up a medicine's stock to a required count. The abstract base holds
 * requiredCount. Each sealed subclass picks a medicine from the GameInventories medicines
 * inventory by illness category, health type or dose, and calls OnLoad(requiredCount) when that
 * medicine's Count is lower.
 */
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GameItems;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public abstract class ValidateMedicineAction : ProgrammableEventAction
    {

        [SerializeField] protected int requiredCount;
    }

    [System.Serializable]
    public sealed class ValidateMainMedicineAction : ValidateMedicineAction
    {
        [SerializeField] private IllnessCategory illnessCategory;
        
        public override void ProcessAction()
        {
            if (illnessCategory)
            {
                var medicine = Singleton<GameInventories>.Instance.medicines.GetMainMedicine(illnessCategory);
                // Example: a Count of 1 with requiredCount 3 calls OnLoad(3). A Count of 3 or more
                // calls nothing, so this check never reduces a larger stock.
                if (medicine.Count < requiredCount)
                    medicine.OnLoad(requiredCount);
            }
            else
            {
                // With no category set, this branch acts only when no medicine at all is left. It
                // then loads requiredCount into one main medicine chosen by RandomFirstOrDefault.
                if (Singleton<GameInventories>.Instance.medicines.AnyMedicineLeft)
                    return;
                var medicine = Singleton<GameInventories>.Instance.medicines.Medicines
                    .RandomFirstOrDefault(m => m is MainMedicineComponent);

                // If the inventory holds no MainMedicineComponent, it logs an error and loads
                // nothing.
                if (!medicine)
                {
                    Debug.LogError("Can not find main medicine component ref");
                    return;
                }
                medicine.OnLoad(requiredCount);
            }
        }
    }


    [System.Serializable]
    public sealed class ValidateHealthTypeMedicineAction : ValidateMedicineAction
    {
        [SerializeField] private IllnessHealthType healthType;

        public override void ProcessAction()
        {
            var medicine = Singleton<GameInventories>.Instance.medicines.GetHealthTypeMedicine(healthType);
            if (medicine.Count < requiredCount)
                medicine.OnLoad(requiredCount);
        }
    }


    [System.Serializable]
    public sealed class ValidateDoseMedicineAction : ValidateMedicineAction
    {
        [SerializeField] private IllnessDose dose;
        
        public override void ProcessAction()
        {
            var medicine = Singleton<GameInventories>.Instance.medicines.GetDoseMedicine(dose);
            if (medicine.Count < requiredCount)
                medicine.OnLoad(requiredCount);
        }
    }
}
