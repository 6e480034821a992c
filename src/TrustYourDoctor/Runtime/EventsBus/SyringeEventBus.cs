/*
 * Carries syringe events. A CategorySyringeMedicine dose change is sent with the medicine and an
 * int dose, and a click on the use-medicine button carries no data.
 */
using MiteZa.TrustYourDoctor.Core.TreatmentGame;

using System;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class SyringeEventBus
	{
		public event Action<CategorySyringeMedicine, int> OnCategorySyringeMedicineDoseChanged;
		public event Action OnUseMedicineButtonClicked;
		
		
		public void InvokeCategorySyringeMedicineDoseChanged(CategorySyringeMedicine argMedicine, int argDose) => OnCategorySyringeMedicineDoseChanged?.Invoke(argMedicine, argDose);
		public void InvokeUseMedicineButtonClicked() => OnUseMedicineButtonClicked?.Invoke();
		
	}
}
