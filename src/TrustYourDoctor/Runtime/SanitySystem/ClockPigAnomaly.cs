/*
 * Drives the pig alarm on the clock through the time event bus. Activation raises the AnomalyPig
 * alarm and reports success at once, and Hide or Interrupt raise the NONE alarm type to clear it.
 */
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/ClockPigAnomalyProvider")]

    public class ClockPigAnomaly : AnomalyProvider
    {
        public override AnomalyController GetAnomalyController() => new Controller(this);

        private class Controller : AnomalyController
        {
            public Controller(AnomalyProvider root) : base(root)
            {
            }

            public override void BeginActivationProcess(System.Action<AnomalyEndResult> onComplete)
            {
                // Success is reported in the same call, right after the event is raised, without
                // waiting for any listener.
                MiteZa.GameModules.GameModulesHandler.GameModules.GetModule<EventGameModule>().TimeEventBus.InvokeAlarmStarted(ClockAlarmType.AnomalyPig);

                onComplete?.Invoke(AnomalyEndResult.Success);
            }

            public override void Hide()
            {
                // Clearing reuses InvokeAlarmStarted with NONE rather than a separate stop event.
                MiteZa.GameModules.GameModulesHandler.GameModules.GetModule<EventGameModule>().TimeEventBus.InvokeAlarmStarted(ClockAlarmType.NONE);
            }

            public override void Interrupt()
            {
                Hide();
            }
        }
    }
}
