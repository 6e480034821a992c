/*
 * Shows the actions for one medicine component. On each context set, the use button is bound to
 * the component's Use. The mix controls appear only when the "mix_medicine" flag is set, the
 * medicine is a mixable liquid and the active syringe can mix. While they are shown, the toggle
 * follows the syringe's mix mode through an event that is removed on deactivate. Update polls the
 * treatment module every frame for usability and mix blocking.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using FMODUnity;
using TrustYourDoctor.Core.GameVariables;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI.MedicineUI
{
	public sealed class MedicineInfoWidget : Widget
	{
		public CanvasGroup canvasGroup;

		private Context _context;

		[Header("Use")]
		[SerializeField] private Button useButton;
		[SerializeField] private EventReference useSound;

		[Header("Mix")]
		[SerializeField] private RectTransform mixContainer;
		[SerializeField] private Toggle mixToggle;
		[SerializeField] private Button toEmptyButton;

		public class Context
		{
			public MedicineComponent medicineComponent;
		}

		protected override void OnContextSet()
		{
			if (ContextObject is not Context context)
			{
				// A context of another type is ignored, so the previous context stays in place.
				return;
			}

			_context = context;

			ConfigureUseButton();
			ConfigureMixContainer();
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			if (GameModulesHandler.GameModules.TryGetModule(out SyringeModule syringeModule))
			{
				Syringe syringe = syringeModule.ActiveSyringe;

				if (syringe)
				{
					syringe.OnMixModeChange -= OnMixModeChanged;
				}
			}
		}

		private void ConfigureUseButton()
		{
			// Clearing the listeners first keeps repeated context sets from stacking several Use
			// calls.
			useButton.onClick.RemoveAllListeners();
			useButton.onClick.AddListener(Use);
		}

		private void Use()
		{
			_context.medicineComponent.Use();
		}

		private void ConfigureMixContainer()
		{
			// The container is hidden first, so each early return below leaves the mix controls
			// hidden.
			mixContainer.gameObject.SetActive(false);

			GlobalGameVariablesModule globalGameVariablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();

			if (!globalGameVariablesModule.HasFlags("mix_medicine"))
			{
				return;
			}

			if (_context.medicineComponent is not LiquidMedicineComponent { isMixable: true })
			{
				return;
			}

			SyringeModule syringeModule = GameModulesHandler.GameModules.GetModule<SyringeModule>();
			Syringe syringe = syringeModule.ActiveSyringe;

			if (!syringe.canMixMedicines)
			{
				return;
			}

			// This subscription is paired with the removal in OnDeactivate.
			syringe.OnMixModeChange += OnMixModeChanged;
			// Setting the toggle without notify keeps this initial sync from calling StartMix or
			// EndMix.
			mixToggle.SetIsOnWithoutNotify(syringe.SyringeMedicine is MixedSyringeMedicine);
			mixContainer.gameObject.SetActive(true);
			mixToggle.onValueChanged.RemoveAllListeners();
			// The listeners capture the syringe that was active when the container was configured.
			mixToggle.onValueChanged.AddListener(argMixMode =>
			{
				if (argMixMode)
				{
					syringe.StartMix();
				}
				else
				{
					syringe.EndMix();
				}
			});

			toEmptyButton.onClick.RemoveAllListeners();
			toEmptyButton.onClick.AddListener(() =>
			{
				syringe.DoEmpty();
			});
		}

		private void OnMixModeChanged(bool argIsMix)
		{
			// Setting the toggle without notify keeps a mode change coming from the syringe from
			// being sent back into StartMix or EndMix.
			mixToggle.SetIsOnWithoutNotify(argIsMix);
		}

		private void Update()
		{
			bool canUse = GameModulesHandler.GameModules.GetModule<TreatmentModule>().canUseMedicine;
			useButton.interactable = canUse;

			bool mixBlocked = GameModulesHandler.GameModules.GetModule<TreatmentModule>().mixBlocked;
			// While mixing is blocked, the whole canvas group is made non-interactable.
			canvasGroup.interactable = !mixBlocked;
		}
	}
}
