/*
 * Liquid medicine that, on Start, pairs its focus point with that of the "Black bile" component so
 * focus can move between the two. It returns a fixed localization key.
 */
using MiteZa.Core;
using TrustYourDoctor.Core.GameItems;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class PanaceaMedicineComponent : LiquidMedicineComponent
    {
        /// <summary>
        /// Requires the inventory to hold a component with the identifier "Black bile", and both
        /// objects to carry a MedicineFocusPoint; the links are set both ways.
        /// </summary>
        private void Start()
        {
            var otherMedicine = Singleton<GameInventories>
                .Instance.medicines.GetMedicineComponent("Black bile");
            var focusPoint = GetComponent<MedicineFocusPoint>();
            var otherMedicineFocusPoint = otherMedicine.GetComponent<MedicineFocusPoint>();
            focusPoint.leftFocusPoint = otherMedicineFocusPoint;
            otherMedicineFocusPoint.rightFocusPoint = focusPoint;
        }

        public override string GetLocalizationKey()
        {
            return "Medicine/Panacea";
        }
    }
}
