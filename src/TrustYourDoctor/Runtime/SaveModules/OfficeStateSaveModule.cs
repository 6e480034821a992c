/*
 * Saves the office lighting state, taking the current lighting tool from the lighting module on
 * each save.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Lighting;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [Serializable]
    public class OfficeStateSaveModule : MiteZa.SaveSystem.SaveModule
    {
        [SerializeField]
        private LightingSaveDTO lightingData;
        public LightingSaveDTO LightingSave => lightingData;

        public override string GetJsonSaveData()
        {
            LightingGameModule lightingGameModule = GameModulesHandler.GameModules.GetModule<LightingGameModule>();
            // May store null when no tool is active or its charge is used up.
            lightingData = LightingSaveDTO.Serialize(lightingGameModule.CurrentLighting);

            return base.GetJsonSaveData();
        }
    }
}
