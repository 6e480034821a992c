/*
 * Settings screen that binds each field to a reactive value on the SettingsModel passed in as
 * context. OnContextSet fills the language and resolution dropdowns and initializes the sliders
 * and toggles. It also points the close button at the widget command's Undo, which hides the top
 * widget. OnActivate and OnDeactivate pair the subscription to language changes with registration
 * in UI navigation, and deactivation also clears the cursor stack and saves global data.
 * Dialogue-speed options are localized names of the DialogueSpeed enum and are rebuilt whenever
 * the language changes.
 */
using System;
using System.Linq;
using MiteZa.Core.GameCursor;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.Core.Utils;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Settings;
using TrustYourDoctor.Core.UI;
using TrustYourDoctor.UI.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class SettingsWidget : Widget, INavigationIntiator
    {
        [SerializeField] private DropdownSettingsField languageField;
        [SerializeField] private ToggleSettingsField arachnophobiaField;
        [SerializeField] private DropdownSettingsField dialogueSpeedField;
        [SerializeField] private SliderSettingsField musicField;
        [SerializeField] private SliderSettingsField sfxField;
        [SerializeField] private SliderSettingsField dialogueVolumeField;
        [SerializeField] private ToggleSettingsField windowModeField;
        [SerializeField] private DropdownSettingsField resolutionField;

        [SerializeField] private Button closeButton;

        [SerializeField] private RectTransform settingsContainer;

        private SettingsModel _model;
        
        protected override void OnContextSet()
        {
            if (ContextObject is not SettingsModel model)
            {
                throw new Exception($"{ContextObject} should be {typeof(SettingsModel)}");
            }
            
            _model = model;

            var localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
            
            // Options are cleared before they are added so that setting the context again does not
            // duplicate entries.
            languageField.ClearOptions();
            languageField.AddOptions(localizationModule.LanguageDisplayNames);
            languageField.Init(model.Language);
            musicField.Init(model.MusicVolume);
            sfxField.Init(model.SfxVolume);
            // The dialogue volume field is hidden and never initialized.
            dialogueVolumeField.gameObject.SetActive(false);
            windowModeField.Init(model.IsFullScreen);
            arachnophobiaField.Init(model.Arachnophobia);
            
            resolutionField.ClearOptions();
            // The model's Resolution is overwritten with the value this returns before the
            // dropdown is bound. The out list and index feed the dropdown.
            var resolution = ResolutionUtils.GetResolutionOptions(model.Resolution, out var resolutions, out int currentResolutionIndex);
            model.Resolution.Value = resolution;
            // The dropdown is bound to a local index field rather than to the model. Choosing
            // index 2 writes resolutions[2] into model.Resolution.
            var currentResolution = new ReactiveField<int>(currentResolutionIndex);
            currentResolution.onValueChanged += (value) =>
            {
                model.Resolution.Value = resolutions[value];
            };
            // Each title fills the "{0}x{1}" pattern from the matching entry, in the same order as
            // resolutions, so dropdown indexes map straight into that list.
            resolutionField.AddOptions(ResolutionUtils.GetResolutionTitles(resolutions, "{0}x{1}"));
            resolutionField.Init(currentResolution);
            
            UpdateDialogueSpeedField();
            
            // Old listeners are removed first so that setting the context again leaves one close
            // handler.
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(()=> { GameModulesHandler.GlobalModules.GetModule<UIModule>().widgetCommand.Undo(); } );
            
            // The container layout is rebuilt after the options and fields are filled, since their
            // sizes may have changed.
            settingsContainer.LayoutRebuildNTimes(3);
        }

        protected override void OnActivate()
        {
            var localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
            localizationModule.OnLanguageUpdated += OnLanguageUpdated;
            
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputModule.UINavigation.RegisterNavigator(this);
        }

        protected override void OnDeactivate()
        {
            var localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
            localizationModule.OnLanguageUpdated -= OnLanguageUpdated;

            // The cursor module is optional here. Deactivation still saves and unregisters without
            // it.
            if (GameModulesHandler.GlobalModules.TryGetModule<CursorModule>(out var cursorModule))
            {
                cursorModule.ClearCursorStack();
            }

            // Saves global data every time the screen deactivates, so changes persist when the
            // screen closes.
            SaveUtils.SaveGlobal();
            
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputModule.UINavigation.UnregisterNavigator(this);
        }

        private void OnLanguageUpdated()
        {
            UpdateDialogueSpeedField();
        }

        private void UpdateDialogueSpeedField()
        {
            var localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
            
            // The enum names come in order of their values, and each is looked up under
            // "UI/Settings/Dialogue" plus the name. The dropdown index therefore follows that
            // order, and Init reselects the model's current speed after the rebuild.
            var speedNames = System.Enum.GetNames(typeof(DialogueSpeed))
                .Select(x => localizationModule.GetTranslation($"UI/Settings/Dialogue{x}")).ToArray();
            dialogueSpeedField.ClearOptions();
            dialogueSpeedField.AddOptions(speedNames);
            dialogueSpeedField.Init(_model.DialogueSpeed);
        }

        /// <summary>
        /// UI navigation starts on the language dropdown.
        /// </summary>
        public UnityEngine.Behaviour FirstSelectableObject => languageField.Dropdown;
        public void OnMoveToBack() { }
        public void OnMoveToFront() { }
    }
}
