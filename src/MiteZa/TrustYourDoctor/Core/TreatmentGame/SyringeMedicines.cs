/*
 * Concrete syringe contents for main, cult and panacea medicine components, each turning the
 * loaded dose into its own Medicine type through the medicineComponent and dose of
 * SyringeMedicine<T>. The category variant also reports dose changes on the syringe event bus.
 */
using MiteZa.Core;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class CategorySyringeMedicine : SyringeMedicine<MainMedicineComponent>
    {
        /// <summary>
        /// Uses the loaded component's illness category, so the result follows the bottle the
        /// syringe was filled from.
        /// </summary>
        public override Medicine CreateMedicine()
        {
            return new MainMedicine(medicineComponent.illnessCategory, dose);
        }

        /// <summary>
        /// The base call runs first, so static OnTotalDoseChanged listeners are told before the
        /// event bus.
        /// </summary>
        protected override void OnDoseChanged(int argDelta)
        {
            base.OnDoseChanged(argDelta);
            
            GameModulesHandler.GameModules.GetModule<EventGameModule>()
                .SyringeEventBus.InvokeCategorySyringeMedicineDoseChanged(this, TotalDose);
        }
    }

    public class CultSyringeMedicine : SyringeMedicine<CultMedicineComponent>
    {
        public override Medicine CreateMedicine()
        {
            return new CultMedicine(dose);
        }
    }

    public class PanaceaSyringeMedicine : SyringeMedicine<PanaceaMedicineComponent>
    {
        public override Medicine CreateMedicine()
        {
            return new PanaceaMedicine(dose);
        }
    }
}
