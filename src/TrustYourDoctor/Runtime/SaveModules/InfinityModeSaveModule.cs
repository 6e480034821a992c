/*
 * An endless-mode save that adds the current point total to the base endless data.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.Runtime.StaticData;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [Serializable]
    public class InfinityModeSaveModule : EndlessBaseSaveModule
    {
        [SerializeField]
        private float currentPoints;
        public float CurrentPoints => currentPoints;

        public override void New()
        {
            base.New();
            // New saves start from the InfinityInitialPoints game parameter.
            currentPoints = StaticData.StaticData.gameParameters.GetFloat("InfinityInitialPoints");
        }

        public override string GetJsonSaveData()
        {
            // Without an InfinityModule, the loaded or initial points are saved unchanged.
            if (GameModulesHandler.GameModules.TryGetModule<InfinityModule>(out InfinityModule infinityModule))
                currentPoints = infinityModule.CurrentPoints;
            return base.GetJsonSaveData();
        }
    }
}
