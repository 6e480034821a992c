/*
 * Runs the clock linearly, as the classic mode does, while also counting elapsed real time, which
 * is restored from the endless save data on Start.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.Core.TimeModule
{
    public class EndlessModeGameTimeModule : TimeGameModule
    {
        private float realTimeSinceBegin;
        
        public float RealTimeSinceBeginning => realTimeSinceBegin;

        public override void Start()
        {
            base.Start();
            realTimeSinceBegin = SaveUtils.SaveData.GetModule<EndlessBaseSaveModule>().TimeSinceStart;
        }

        protected override void TickElapsedTime()
        {
            // Only clockTimeScale applies here, not the normalized or focus scales, so at a
            // clockTimeScale of 1 this counts real seconds.
            realTimeSinceBegin += Time.deltaTime * clockTimeScale;
            elapsedGameSeconds += Time.deltaTime * ScaledClockDeltaTime;
        }
    }
}
