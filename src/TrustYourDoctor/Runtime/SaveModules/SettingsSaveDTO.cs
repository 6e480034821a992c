/*
 * Flattens a SettingsModel into plain fields for saving. Volumes are copied directly, while full
 * screen, arachnophobia, dialogue speed and resolution are read through their Value properties.
 * The language enum is cast to int and turned into a key by the localization module, and the
 * resolution is reduced to width and height in a Vector2Int.
 */
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Settings;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [System.Serializable]
    public class SettingsSaveDTO
    {
        public float musicVolume;
        public float sfxVolume;
        public float dialogueVolume;

        public bool isFullScreen;
        public bool arachnophobia;

        public string language;

        public Vector2Int resolution;

        public int dialogueSpeed;

        public SettingsSaveDTO(SettingsModel settingsModel)
        {
            musicVolume = settingsModel.MusicVolume;
            sfxVolume = settingsModel.SfxVolume;
            dialogueVolume = settingsModel.DialogueVolume;


            isFullScreen = settingsModel.IsFullScreen.Value;
            arachnophobia = settingsModel.Arachnophobia.Value;
            dialogueSpeed = settingsModel.DialogueSpeed.Value;

            var localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
            language = localizationModule.GetLanguageKey((int)settingsModel.Language);
            var res = settingsModel.Resolution.Value;
            resolution = new Vector2Int(res.width, res.height);
        }
    }
}
