/*
 * Saves settings by wrapping the global settings module's model in a new SettingsSaveDTO on every
 * save.
 */
using System;
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [Serializable]
    public class SettingsSaveModule : MiteZa.SaveSystem.SaveModule
    {
        [SerializeField]
        private SettingsSaveDTO settingsSaveDto;
        /// <summary>
        /// Holds the settings from the last save or load.
        /// </summary>
        public SettingsSaveDTO SettingsSaveDto => settingsSaveDto;
        
        public override string GetJsonSaveData()
        {
            Core.Settings.SettingsGameModule gameModule = GameModulesHandler.GlobalModules.GetModule<Core.Settings.SettingsGameModule>();
            settingsSaveDto = new SettingsSaveDTO(gameModule.Model);
            return base.GetJsonSaveData();
        }
    }
}
