/*
 * Programmable event actions that refill medicines in the medicine inventory of the
 * GameInventories singleton. RandomMedicineFill refills one medicine chosen by a filter, with an
 * amount set per medicine type. It visits medicines either from emptiest to fullest or through
 * RandomFirstOrDefault. RefillAllMedicines calls the argument-free Refill on each medicine.
 */
using System.Linq;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.StorySystem.Events;
using UnityEngine;

namespace TrustYourDoctor.Runtime.EndlessMode
{
    public abstract class MedicineActions : ProgrammableEventAction
    {
        protected MedicineActions()
        {

        }
    }

    [System.Serializable]
    public class RandomMedicineFill : MedicineActions
    {
        #region Variables

        [SerializeField] private int liquidMedicineFill;

        [SerializeField] private int secondaryMedicineFill;

        [SerializeField] private bool canRefillOverflownMedicine = true;

        [SerializeField] private bool startFromMinimum = true;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void ProcessAction()
        {
            // Acts as both filter and action: it refills only when it returns true, so the first
            // medicine it accepts is the one refilled.
            bool FillFunc(MedicineComponent argMedicineComponent)
            {
                int fillAmount;
                // Liquid medicine takes liquidMedicineFill, color and parity medicine share
                // secondaryMedicineFill, and any other type is skipped without a refill.
                switch (argMedicineComponent)
                {
                    case LiquidMedicineComponent _:
                        fillAmount = liquidMedicineFill;
                        break;
                    case ColorMedicineComponent _:
                    case ParityMedicineComponent _:
                        fillAmount = secondaryMedicineFill;
                        break;
                    default:
                        return false;
                }
                // With canRefillOverflownMedicine set, IsUsed is asked without an amount;
                // otherwise it is asked with the fill amount. A false answer skips the medicine.
                bool medicineIsNotUsed = canRefillOverflownMedicine ? !argMedicineComponent.IsUsed() : !argMedicineComponent.IsUsed(fillAmount);
                if (medicineIsNotUsed)
                {
                    return false;
                }
                argMedicineComponent.Refill(fillAmount);
                return true;
            }
            if (startFromMinimum)
            {
                // Sorts by ascending AmountAsFraction, so with fractions 0.2, 0.6 and 0.9 the 0.2
                // medicine is tried first; the element FirstOrDefault returns is discarded.
                Singleton<GameInventories>.Instance.medicines.Medicines.OrderBy(m => m.AmountAsFraction)
                    .FirstOrDefault(FillFunc);
            }
            else
            {
                Singleton<GameInventories>.Instance.medicines.Medicines.RandomFirstOrDefault(FillFunc);
            }
        }

        #endregion
    }

    [System.Serializable]
    public class RefillAllMedicines : MedicineActions
    {
        #region Methods

        /// <inheritdoc/>
        public override void ProcessAction()
        {
            foreach (MedicineComponent medicine in Singleton<GameInventories>.Instance.medicines.Medicines)
            {
                medicine.Refill();
            }
        }

        #endregion
    }
}
