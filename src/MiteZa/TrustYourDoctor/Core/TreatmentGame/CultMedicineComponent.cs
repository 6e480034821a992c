/*
 * At Start, links the focus points of this cult liquid and the black bile medicine both ways,
 * placing them next to each other for camera navigation.
 */
using JetBrains.Annotations;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
	public class CultMedicineComponent : LiquidMedicineComponent
	{
		public override string GetLocalizationKey() => "Medicine/Cult";

		private void Start()
		{
			MedicineFocusPoint focusPoint = GetComponent<MedicineFocusPoint>();
			// Requires the inventory to hold a component named Black bile that carries a
			// MedicineFocusPoint, and this object to carry one too.
			MedicineFocusPoint blackFocus = MiteZa.Core.Singleton<global::TrustYourDoctor.Core.GameItems.GameInventories>.Instance.medicines.GetMedicineComponent("Black bile").GetComponent<MedicineFocusPoint>();
			focusPoint.leftFocusPoint = blackFocus;
			blackFocus.rightFocusPoint = focusPoint;
		}
	}
}
