/*
 * Keeps a dose count and a SyringeLiquid visual for a syringe medicine. InitializeLiquid builds
 * the liquid through the factory only when none exists yet and binds it to the liquid component.
 * SetStartDose sets its starting level, and Dispose releases it.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [Serializable]
    public abstract class LiquidSyringeMedicine : SyringeMedicine
    {
        [SerializeField]
        protected int dose;

        public SyringeLiquid Liquid;

        public virtual LiquidMedicineComponent MedicineComponent => null;

        public override int TotalDose => dose;

        public void InitializeLiquid(MedicineComponent medicineComponent)
        {
            if (!Liquid)
            {
                liquidFactory.Create(this);
                Liquid.SetMedicine(medicineComponent as LiquidMedicineComponent);
            }
        }

        public void SetStartDose(int argStartDose, int argDelta)
        {
            // The animation length is the one-dose duration times argDelta, so a delta of 3 takes
            // three one-dose durations.
            Liquid.SetStartValue(argStartDose, Syringe.HandleAnimationOneDoseDuration * argDelta);
        }
        
        public override void Dispose()
        {
            if (Liquid)
            {
                Liquid.Release();
            }
        }
    }
}
