/*
 * Camera focus point for a medicine. Focusing starts the syringe flow for liquid medicines and
 * shows the Medicine_focus widget for the component. Unfocusing ends syringe use and hides the
 * widget.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.UI.MedicineUI;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
	public class MedicineFocusPoint : CameraFocusPoint
	{
		public MedicineComponent medicineComponent;

		private void Start()
		{
			// Falls back to the MedicineComponent on the same object when none is assigned.
			medicineComponent ??= GetComponent<MedicineComponent>();
		}

		public override void OnFocus()
		{
			base.OnFocus();
			if (medicineComponent is LiquidMedicineComponent liquidMedicine)
				GameModulesHandler.GameModules.GetModule<SyringeModule>().StartUseSyringe(liquidMedicine);

			UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
			MedicineInfoWidget.Context context = new MedicineInfoWidget.Context { medicineComponent = medicineComponent };
			uiModule.ShowWidgetAtOnce("Medicine_focus", context);
		}

		public override void OnUnfocus()
		{
			base.OnUnfocus();
			// Called for every medicine type, liquid or not.
			GameModulesHandler.GameModules.GetModule<SyringeModule>().TryEndUseSyringe();
			GameModulesHandler.GlobalModules.GetModule<UIModule>().HideWidgetAtOnce("Medicine_focus");
		}

		public override bool CanInteract() => base.CanInteract() && medicineComponent.CanUse();
	}
}
