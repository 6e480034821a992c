/*
 * Holds each user setting as a ReactiveField. One constructor builds defaults; the other restores
 * from a save DTO. Both resolve the language to an index in the localization module and pass the
 * resolution through ResolutionUtils.ValidateResolution. Both constructors require a
 * LocalizationModule among the global modules. DialogueSpeed is a public field rather than a
 * get-only property, so callers can replace the field object itself. Listeners on the replaced
 * object are then detached.
 */
using MiteZa.Core.Localization;
using MiteZa.Core.Utils;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Settings
{
    public class SettingsModel
    {
        public ReactiveField<float> MusicVolume { get; }
        public ReactiveField<float> SfxVolume { get; }
        public ReactiveField<float> DialogueVolume { get; }
        public ReactiveField<bool> IsFullScreen { get; }
        public ReactiveField<bool> Arachnophobia { get; }
        public ReactiveField<int> Language { get; }
        public ReactiveField<int> DialogueSpeed;
        public ReactiveField<Resolution> Resolution { get; }

        public SettingsModel()
        {
            // Defaults: all volumes 1, fullscreen on, arachnophobia off, dialogue speed 1.
            MusicVolume = new ReactiveField<float>(1f);
            SfxVolume = new ReactiveField<float>(1f);
            DialogueVolume = new ReactiveField<float>(1f);
            IsFullScreen = new ReactiveField<bool>(true);
            Arachnophobia = new ReactiveField<bool>(false);
            DialogueSpeed = new ReactiveField<int>(1);
            
            // The system language enum name is used as the lookup key; an unknown language falls
            // back to index 0.
            if (GameModulesHandler.GlobalModules.GetModule<LocalizationModule>()
                .TryGetLanguageIndex(Application.systemLanguage.ToString(), out var languageIndex))
            {
                Language = new ReactiveField<int>(languageIndex);
            }
            else
            {
                Language = new ReactiveField<int>(0);
            }
            
            // Validation works on the current screen's width and height only.
            Resolution currentResolution = Screen.currentResolution;
            var validatedResolution = ResolutionUtils.ValidateResolution(new Vector2Int(currentResolution.width, currentResolution.height));
            Resolution = new ReactiveField<Resolution>(validatedResolution);
        }
        
        public SettingsModel(SettingsSaveDTO settingsSaveDto)
        {
            MusicVolume = new ReactiveField<float>(settingsSaveDto.musicVolume);
            SfxVolume = new ReactiveField<float>(settingsSaveDto.sfxVolume);
            DialogueVolume = new ReactiveField<float>(settingsSaveDto.dialogueVolume);
            IsFullScreen = new ReactiveField<bool>(settingsSaveDto.isFullScreen);
            Arachnophobia = new ReactiveField<bool>(settingsSaveDto.arachnophobia);
            DialogueSpeed = new ReactiveField<int>(settingsSaveDto.dialogueSpeed);

            var localizationModel = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
            
            // Order: saved language, then system language, then 0. If the saved name is unknown
            // and the system language sits at index 2, the second call overwrites languageIndex
            // and 2 is used.
            Language = localizationModel
                           .TryGetLanguageIndex(settingsSaveDto.language, out var languageIndex)
                       /* Fallback to Windows language */
                       || localizationModel
                           .TryGetLanguageIndex(Application.systemLanguage.ToString(), out languageIndex)
                ? new ReactiveField<int>(languageIndex)
                : new ReactiveField<int>(0);

            // A saved resolution goes through the same validation as the default one.
            Resolution = new ReactiveField<Resolution>(ResolutionUtils.ValidateResolution(settingsSaveDto.resolution));
        }
    }
}
