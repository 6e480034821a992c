/*
 * Drives a colour medicine shown as a row of throwable objects, one per remaining dose. Start
 * wires each object so that, when used, it applies a ColorMedicine of this health type to the
 * patient currently inside. Use animates the highest visible object, then lowers Count and hides
 * the objects at or above the new count.
 */
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Gadgets;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
	public sealed class ColorMedicineComponent : MedicineComponent
	{
		[Header("Medicine Info")]
		public IllnessHealthType medicineHealthType;
		public ThrowMedicineAnimation[] medicineObjects;

		public override string GetLocalizationKey() => $"Medicine/{medicineHealthType}";
		
		private void Start()
		{
			foreach (ThrowMedicineAnimation medicineObject in medicineObjects)
			{
				medicineObject.UseMedicineAction = () =>
				{
					if (GameModulesHandler.GameModules.GetModule<VisitorModule>()
					    .TryGetInsideProcess(out VisitorProcess process))
					{
						// Visitors that are not patients receive nothing.
						if(process.Visitor is IPatient patient)
							patient.TreatmentModel.UseMedicine(new ColorMedicine(medicineHealthType));
					}
				};
			}
		}
		
		public override void Use()
		{
			// OnCountChanged keeps only objects below Count active, so index Count-1 is the last
			// visible one; with Count 3 this plays object 2.
			ThrowMedicineAnimation useObject = medicineObjects[Count-1];
			GameModulesHandler.GameModules.GetModule<EventGameModule>().InteractableEventBus.InvokeOnStartSplashMedUse(this);
			
			useObject.PlayAnimation(null, () =>
			{
				// Count drops only once the animation finishes.
				Count--;
				OnCountChanged();
			});
		}
	
		protected override void OnCountChanged()
		{
			for(int i = 0; i < medicineObjects.Length; i++)
				medicineObjects[i].gameObject.SetActive(i < Count);
		}
	}
}
