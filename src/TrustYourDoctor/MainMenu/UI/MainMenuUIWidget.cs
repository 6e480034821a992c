/*
 * The main menu widget. On activation it wires the continue, settings, quit and credits buttons,
 * sets up two mode selection groups, and at the end of the frame registers itself for UI
 * navigation. On deactivation it undoes those registrations. Picking a main mode may first ask
 * about skipping tutorials; both kinds of mode then run a StartNewGameActionContainer with fade.
 * Each GameModeSelectionGroup expands a tweened dropdown of mode buttons, shows a localized
 * description on hover, and collapses on Escape or its back button.
 */
using System;
using System.Linq;
using MiteZa.GameModules;
using MiteZa.Core.UI;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using TrustYourDoctor.SceneActions;
using Cysharp.Threading.Tasks;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using DG.Tweening;
using UnityEngine;
using MiteZa.SceneManagement;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Settings;
using TrustYourDoctor.Core.UI;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace TrustYourDoctor.MainMenu.UI
{
	/// <summary>
	/// Implements INavigationIntiator with FirstSelectableObject set to the main group's new game
	/// button.
	/// </summary>
	public class MainMenuUIWidget : Widget, INavigationIntiator
	{
		[Header("Buttons")]
		[SerializeField] private Button continueButton;

		[SerializeField] private Button settingsButton;
		[SerializeField] private Button creditsButton;
		[SerializeField] private Button quitButton;
		[SerializeField] public Button logoButton;

		[Header("Modes")]
		[SerializeField] private GameModeSelectionGroup newGameGroup;
		[SerializeField] private GameModeSelectionGroup endlessModesGroup;

		/// <summary>
		/// Fetched on first activation. StartGame relies on it to block clicks while a new game
		/// loads.
		/// </summary>
		private CanvasGroup _canvasGroup;

		protected override void OnActivate()
		{
			base.OnActivate();

			// Each Init adds an Escape handler, and only Dispose in OnDeactivate removes it, so
			// activation and deactivation must stay paired.
			newGameGroup.Init(OnMainModeClicked);
			endlessModesGroup.Init(OnSecondaryModeClicked);
			
			// Listeners are cleared first, like the other buttons, so only one ContinueGame
			// listener is attached.
			continueButton.onClick.RemoveAllListeners();
			continueButton.onClick.AddListener(ContinueGame);
			var savesModule = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>();
			// Only enable the continue button if there are any saves.
			continueButton.interactable = savesModule.HasAnySaves;

			settingsButton.onClick.RemoveAllListeners();
			settingsButton.onClick.AddListener(() =>
			{
				var settingsModel = GameModulesHandler.GlobalModules.GetModule<SettingsGameModule>().Model;
				// The settings widget receives the current settings model as its second argument.
				GameModulesHandler.GlobalModules.GetModule<UIModule>().widgetCommand.Execute(new Argument("Settings"), new Argument(settingsModel));
			});

			quitButton.onClick.RemoveAllListeners();
			quitButton.onClick.AddListener(() =>
			{
				GameModulesHandler.GlobalModules.GetModule<UIModule>().widgetCommand.Execute(new Argument("AreYouSure"));
			});

			creditsButton.onClick.RemoveAllListeners();
			creditsButton.onClick.AddListener(() =>
			{
				GameModulesHandler.GlobalModules.GetModule<UIModule>().widgetCommand.Execute(new Argument("Credits"));
			});
			
			// Without delay an Escape button press from the "Exit Game" UI elements that was disabled, passes through
			this.DoAtTheEndOfFrame(() =>
			{
				var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
				inputModule.UINavigation.RegisterNavigator(this);
				inputModule.SetInputProfile<UIInputProfile>();
			});

			if (_canvasGroup == null)
			{
				_canvasGroup = GetComponent<CanvasGroup>();
			}
			
			// Subscribed on each activation and removed in OnDeactivate. Keeping the two paired
			// avoids stacking handlers.
			savesModule.OnSaveSlotDeleted += OnSaveDeleted;
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			
			newGameGroup.Dispose();
			endlessModesGroup.Dispose();
            
			// TryGetModule lets deactivation go on when no input module is registered.
			if (GameModulesHandler.GlobalModules.TryGetModule<InputModule>(out var inputModule))
			{
				inputModule.UINavigation.UnregisterNavigator(this);
				// The menu is destroyed at the end of the frame in which the next state set its own profile.
				if (inputModule.ActiveInputProfile is UIInputProfile) inputModule.DeactivateInputProfile();
			}
			
			// GetModule is used here, so deactivation expects the saves module to still exist.
			GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().OnSaveSlotDeleted -= OnSaveDeleted;

		}

		private void OnSaveDeleted()
		{
			var savesModule = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>();
			// Only enable the continue button if there are any saves.
			continueButton.interactable = savesModule.HasAnySaves;
		}

		#region ModeSelection

		/// <summary>
		/// Only players who have finished the game once get the prompt. Yes and no both start the
		/// mode and differ only in the skip flag.
		/// </summary>
		private void OnMainModeClicked(SaveNode.GameMode argMode)
		{
			if (SaveUtils.GlobalSave.GetModule<AnalyticsSaveModule>().FinishedGameOnce)
			{
				var context = new YesNoWidget.Context()
				{
					yesAction = () => OnMainModeStart(argMode, true),
					noAction = () => OnMainModeStart(argMode, false),
				};

				GameModulesHandler.GlobalModules.GetModule<UIModule>().widgetCommand
					.Execute(new Argument("SkipTutorialsModal"), new Argument(context));
			}
			else
			{
				OnMainModeStart(argMode, false);
			}
		}

		/// <summary>
		/// The flag is set on the saves module before the start sequence runs, so it is already in
		/// place during that run.
		/// </summary>
		private async void OnMainModeStart(SaveNode.GameMode argMode, bool skipTutorials)
		{
			GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().skipTutorialsThisRun = skipTutorials;
			await StartGame(argMode);
		}

		/// <summary>
		/// Endless-group modes start directly, with no tutorial prompt, and leave
		/// skipTutorialsThisRun as it is.
		/// </summary>
		private async void OnSecondaryModeClicked(SaveNode.GameMode argMode)
		{ 
			await StartGame(argMode);
		}

		private async UniTask StartGame(SaveNode.GameMode argMode)
		{
			// The menu stops receiving raycasts for the rest of the start sequence.
			_canvasGroup.blocksRaycasts = false;
            
			var startActionContainer = new StartNewGameActionContainer(argMode, true);
			await startActionContainer.RunTask();
		}

		#endregion

		/// <summary>
		/// Opens the saved slots widget instead of loading a save directly.
		/// </summary>
		private void ContinueGame()
		{
			GameModulesHandler.GlobalModules.GetModule<UIModule>()
				.widgetCommand.Execute(new Argument("SavedSlotsWidget"));
		}


		#region UINavigation

		/// <summary>
		/// Serializable, so its buttons and containers are set in the inspector inside the widget.
		/// The widget holds one instance for new game modes and one for endless modes.
		/// </summary>
		[Serializable]
		public class GameModeSelectionGroup : INavigationIntiator
		{
			[SerializeField] private ModeButton[] modeButtons;

			public Button newGameButton;
			public Button backModeButton;
			public RectTransform selectionContainer;

			[Space] public Button[] deactivatedButtons;

			public LocalizedText descriptionText;

			/// <summary>
			/// Tracks whether the dropdown is open, so Escape only collapses an open dropdown.
			/// </summary>
			[NonSerialized]
			private bool isSelected;

			public void Init(Action<SaveNode.GameMode> onModeSelected = null)
			{
				var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
				inputModule.InputActions.UI_Input.Escape.performed += OnEsc;
				
				newGameButton.onClick.RemoveAllListeners();
				newGameButton.onClick.AddListener(ShowModesDropdown);
				
				backModeButton.onClick.RemoveAllListeners();
				backModeButton.onClick.AddListener(HideModesDropdown);

				foreach (var modeButton in modeButtons)
				{
					modeButton.button.onClick.RemoveAllListeners();
					// Reuses an existing EventTrigger instead of adding a second component on
					// later Init calls.
					if (!modeButton.button.TryGetComponent<EventTrigger>(out var eventTrigger))
					{
						eventTrigger = modeButton.button.gameObject.AddComponent<EventTrigger>();
					}

					eventTrigger.RegisterTriggerEvent(EventTriggerType.PointerEnter,
						_ => { ShowModeDescription(modeButton.descriptionLocalizationKey); });
					eventTrigger.RegisterTriggerEvent(EventTriggerType.PointerExit, _ => { HideModeDescription(); });
					// The listeners are cleared after a selection, so each mode button fires at
					// most once until Init runs again.
					modeButton.button.onClick.AddListener(() =>
					{
						HideModeDescription();
						onModeSelected?.Invoke(modeButton.gameModeType);
						modeButton.button.onClick.RemoveAllListeners();
					});
				}
			}

			/// <summary>
			/// Returns early when there is no input module, leaving the navigation registration and
			/// the Escape handler in place.
			/// </summary>
			public void Dispose()
			{
				if (!GameModulesHandler.GlobalModules.TryGetModule<InputModule>(out var inputModule))
				{
					return;
				}
				inputModule.UINavigation.UnregisterNavigator(this);
				inputModule.InputActions.UI_Input.Escape.performed -= OnEsc;
			}

			/// <summary>
			/// Opening disables the new game button and registers this group with UI navigation.
			/// The group's FirstSelectableObject is its first mode button.
			/// </summary>
			public void ShowModesDropdown()
			{
				HideModeDescription();

				ShowSelectionFolder();
				newGameButton.interactable = false;
				isSelected = true;
				
				GameModulesHandler.GlobalModules.GetModule<InputModule>().UINavigation.RegisterNavigator(this);
			}

			public void HideModesDropdown()
			{
				HideModeDescription();

				HideSelectionFolder();
				newGameButton.interactable = true;
				isSelected = false;
				
				GameModulesHandler.GlobalModules.GetModule<InputModule>().UINavigation.UnregisterNavigator(this);
			}

			private void OnEsc(InputAction.CallbackContext obj)
			{
				if(isSelected)
				{
					HideModesDropdown();
				}
			}


			public void HideModeDescription()
			{
				descriptionText.gameObject.SetActive(false);
			}

			public void ShowModeDescription(string argKey)
			{
				descriptionText.gameObject.SetActive(true);
				descriptionText.SetKey(argKey);
			}

			/// <summary>
			/// The target height is zeroHeight plus every child's height. For example, three
			/// 50-unit children with the default of 20 give 170. The container is activated first
			/// so it shows while it tweens open.
			/// </summary>
			public void ShowSelectionFolder(float zeroHeight = 20, float tweenDuration = 0.3f)
			{
				selectionContainer.gameObject.SetActive(true);
				var startHeight = zeroHeight;
				var childCount = selectionContainer.childCount;
				for (int i = 0; i < childCount; i++)
				{
					startHeight += selectionContainer.GetChild(i).GetComponent<RectTransform>().sizeDelta.y;
				}

				var newSize = new Vector2(selectionContainer.sizeDelta.x, startHeight);
				selectionContainer.DOSizeDelta(newSize, tweenDuration);

				// Covered buttons fade out. When the fade completes, any InteractableUIComponent
				// is sent a pointer exit with null data, and then the button is deactivated.
				foreach (var button in deactivatedButtons)
				{
					button.targetGraphic.DOFade(0, tweenDuration)
						.OnComplete(() =>
						{
							if (button.TryGetComponent<InteractableUIComponent>(out var uiComponent))
							{
								uiComponent.OnPointerExit(null);
							}

							button.gameObject.SetActive(false);
						});
				}
			}

			/// <summary>
			/// Shrinks the container to zero height and deactivates it only when the tween
			/// completes. Covered buttons are reactivated at once and fade back in.
			/// </summary>
			public void HideSelectionFolder(float tweenDuration = 0.3f)
			{
				var newSize = new Vector2(selectionContainer.sizeDelta.x, 0);
				selectionContainer.DOSizeDelta(newSize, tweenDuration).OnComplete(() => { selectionContainer.gameObject.SetActive(false); });

				foreach (var button in deactivatedButtons)
				{
					button.targetGraphic.DOFade(1, tweenDuration);
					button.gameObject.SetActive(true);
				}
			}

			[Serializable]
			private class ModeButton
			{
				public Button button;
				public SaveNode.GameMode gameModeType;
				public string descriptionLocalizationKey;
			}

			/// <summary>
			/// Null when the group has no mode buttons.
			/// </summary>
			public Behaviour FirstSelectableObject => modeButtons.FirstOrDefault()?.button;

			public void OnMoveToBack()
			{
			}

			public void OnMoveToFront()
			{
			}
		}
		
		public Behaviour FirstSelectableObject => newGameGroup.newGameButton;

		public void OnMoveToBack()
		{
		}

		public void OnMoveToFront()
		{
		}

		#endregion
	}
}
