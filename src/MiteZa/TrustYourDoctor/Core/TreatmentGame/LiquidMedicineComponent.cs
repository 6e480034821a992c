/*
 * Base for liquid medicines drawn with a syringe: the liquid's level shows the remaining amount,
 * and using the medicine has SyringeModule inject the active syringe. Use and OnCountChanged are
 * sealed, so subclasses supply only their data and localization key.
 */
using MiteZa.Core;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
	public abstract class LiquidMedicineComponent : MedicineComponent
	{
		[Header("Liquid")]
		public LiquidWobbleController liquid;
		
		[Header("Syringe")]
		[SerializeField] private string[] syringeToUse;
		public Transform syringeComePoint;
		public bool isMixable;
		
		
		public sealed override void Use()
		{
			GameModulesHandler.GameModules.GetModule<SyringeModule>().InjectActiveSyringe();
		}

		public bool TryGetSyringeForUse(out Syringe outSyringe)
		{
			outSyringe = null;
			// Names are tried in array order, and the first one the inventory resolves is
			// returned.
			foreach (string syringeName in syringeToUse)
			{
				if (Singleton<GameInventories>.Instance.TryGetGameItem(syringeName, out outSyringe))
					break;
			}
			return outSyringe;
		}
		
		protected sealed override void OnCountChanged()
		{
			// Jumps to the level with no animation, unlike DoShowLiquidValue.
			liquid.SetLevelImmediate(AmountAsFraction);
		}

		public void OnSyringeFillValueChanged(int argChangeValue)
		{
			// A positive change lowers Count and a negative one raises it.
			Count -= argChangeValue;
			DoShowLiquidValue();
		}

		private void DoShowLiquidValue()
		{
			liquid.SetLiquidLevel(AmountAsFraction, 0.5f);
		}
	}
}
