/*
 * Builds the settings model from the saved DTO, or from defaults when none is saved. It then
 * subscribes handlers that push each setting to localization, the audio VCAs or the screen, and
 * applies language, screen mode, resolution and dialogue speed once. Volumes are not applied at
 * startup here; they take effect only when they change. End removes the same handlers, so it
 * assumes Start has already created Model. Arachnophobia has no handler in this module.
 */
using MiteZa.Core;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Settings
{
    public class SettingsGameModule : GameModule
    {
        public SettingsModel Model { get; private set; }
        
        public override void Start()
        {
            SettingsSaveModule saveModule = SaveUtils.GlobalSave.GetModule<SettingsSaveModule>();
            
            var dto = saveModule.SettingsSaveDto;
            // A null DTO gives defaults based on the system language and the current screen
            // resolution.
            Model = dto == null ? new SettingsModel() : new SettingsModel(dto);

            Model.MusicVolume.onValueChanged += HandleMusicVolumeChanged;
            Model.SfxVolume.onValueChanged += HandleSfxVolumeChanged;
            Model.DialogueVolume.onValueChanged += HandleDialogueVolumeChanged;
            Model.Language.onValueChanged += OnLanguageChanged;
            Model.IsFullScreen.onValueChanged += HandleScreenModeChanged;
            Model.Resolution.onValueChanged += OnResolutionChanged;
            Model.DialogueSpeed.onValueChanged += OnDialogueSpeedChanged;

            // Called after subscribing, so the initial values are applied once directly rather
            // than through events.
            Initialize();
        }

        public override void End()
        {
            // Each removal must match an addition in Start, or the old model keeps calling into
            // this module.
            Model.MusicVolume.onValueChanged -= HandleMusicVolumeChanged;
            Model.SfxVolume.onValueChanged -= HandleSfxVolumeChanged;
            Model.DialogueVolume.onValueChanged -= HandleDialogueVolumeChanged;
            Model.Language.onValueChanged -= OnLanguageChanged;
            Model.IsFullScreen.onValueChanged -= HandleScreenModeChanged;
            Model.Resolution.onValueChanged -= OnResolutionChanged;
            Model.DialogueSpeed.onValueChanged -= OnDialogueSpeedChanged;
        }

        private void Initialize()
        {
            OnLanguageChanged(Model.Language.Value);
            // Screen mode is applied before resolution, because OnResolutionChanged reads
            // Screen.fullScreenMode.
            HandleScreenModeChanged(Model.IsFullScreen.Value);
            OnResolutionChanged(Model.Resolution.Value);
            // The cast uses the implicit conversion to read the raw value.
            OnDialogueSpeedChanged((int)Model.DialogueSpeed);
        }

        private static void OnLanguageChanged(int argLanguage)
        {
            GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().SetLanguage(argLanguage);
        }

        private static void HandleSfxVolumeChanged(float value)
        {
            // Unity object truthiness skips the volume change when no AudioManager instance
            // exists.
            if (AudioManager.instance)
            {
                AudioManager.instance.sfxVca.setVolume(value);
            }
        }

        private static void HandleMusicVolumeChanged(float value)
        {
            if (AudioManager.instance)
            {
                AudioManager.instance.musicVca.setVolume(value);
            }
        }

        private void HandleDialogueVolumeChanged(float argVolume)
        {
            if (AudioManager.instance)
            {
                AudioManager.instance.dialogueVca.setVolume(argVolume);
            }
        }

        private static void HandleScreenModeChanged(bool argIsFullScreen)
        {
            // true maps to FullScreenWindow and false to Windowed.
            Screen.fullScreenMode = argIsFullScreen ? FullScreenMode.FullScreenWindow: FullScreenMode.Windowed;
        }

        private void OnResolutionChanged(Resolution argResolution)
        {
            // Reapplies the current fullscreen mode and the stored refresh rate ratio along with
            // the new size.
            Screen.SetResolution(argResolution.width, argResolution.height, Screen.fullScreenMode, argResolution.refreshRateRatio);
        }

        private void OnDialogueSpeedChanged(int dialogueSpeed)
        {
            // Nothing to do here
        }
    }
}
