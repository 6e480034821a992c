/*
 * An endless-mode save that adds the remaining countdown time to the base endless data.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Countdown;
using TrustYourDoctor.Runtime.StaticData;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [Serializable]
    public class TimeRushModeSaveModule : EndlessBaseSaveModule
    {
        [SerializeField] 
        private float timeLeft;

        public float TimeLeft => timeLeft;

        public override void New()
        {
            base.New();
            // New runs start with the EndlessInitialCountdown game parameter.
            timeLeft = StaticData.StaticData.gameParameters.GetFloat("EndlessInitialCountdown");
        }

        public override string GetJsonSaveData()
        {
            // Without a countdown module, the loaded or initial time is saved unchanged.
            if (GameModulesHandler.GameModules.TryGetModule<CountdownModule>(out CountdownModule countdownModule))
            {
                timeLeft = countdownModule.Time;
            }
            return base.GetJsonSaveData();
        }
    }
}
