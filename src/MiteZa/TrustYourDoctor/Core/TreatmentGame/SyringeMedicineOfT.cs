/*
 * Ties a liquid syringe medicine to one component of type T and answers dose queries only for that
 * component, returning 0 or doing nothing for any other. SetDose records the new dose, notifies
 * the caller and the component, waits for the liquid's fill animation, and releases the liquid
 * once the dose reaches zero. DoEmpty and DoEmptyAll drain the syringe through SetDose.
 */
using System;
using System.Collections;
using Evdevel.Extensions;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [Serializable]
    public abstract class SyringeMedicine<T> : LiquidSyringeMedicine where T : LiquidMedicineComponent
    {
        public T medicineComponent;

        public override LiquidMedicineComponent MedicineComponent => medicineComponent;

        public override int GetMaximumDose(MedicineComponent argMedicine)
        {
            if (argMedicine != medicineComponent)
            {
                return 0;
            }

            // The current dose plus the component's remaining count, capped to 0..9; for example,
            // a count of 6 with a dose of 5 gives 9, not 11.
            return Mathf.Clamp(argMedicine.Count + dose, 0, 9);
        }

        public override int DosageOf(MedicineComponent argMedicine)
        {
            if (medicineComponent != argMedicine)
            {
                return 0;
            }

            return dose;
        }

        public override IEnumerator SetDose(MedicineComponent argMedicine, int fillDose, Action<int, int> argOnDoseChanged = null)
        {
            int delta = 0;
            if (argMedicine != medicineComponent)
            {
                yield break;
            }

            int oldDose = DosageOf(medicineComponent);

            delta = fillDose - oldDose;
            
            dose = fillDose;
            argOnDoseChanged?.Invoke(dose, delta);

            // The component is told about the fill change only while the syringe is not injecting;
            // OnDoseChanged runs in both cases.
            if (syringe && !syringe.isInjecting)
            {
                medicineComponent.OnSyringeFillValueChanged(delta);
            }
            OnDoseChanged(delta);

            yield return Liquid.SetFillValue(dose, Syringe.HandleAnimationOneDoseDuration * delta);

            // Clearing Liquid at zero dose lets the next InitializeLiquid call create a fresh one.
            if (dose == 0)
            {
                if (Liquid)
                {
                    Liquid.Release();
                }

                Liquid = null;
            }
        }
        
        public override IEnumerator DoEmpty(MedicineComponent argMedicine, Action<int, int> onDoseChanged = null)
        {
            if (medicineComponent != argMedicine)
            {
                yield break;
            }

            // With no dose, only the liquid is released and no change callbacks fire.
            if (dose <= 0)
            {
                if (Liquid)
                {
                    Liquid.Release();
                }

                yield break;
            }

            yield return SetDose(argMedicine, 0, onDoseChanged);
        }

        public override IEnumerator DoEmptyAll(Action argEmptyDone)
        {
            yield return DoEmpty(medicineComponent);
            argEmptyDone?.Invoke();
        }
    }
}
