/*
 * Makes the office clock visual run backward on activation, reporting Success at once, and sets it
 * forward again when hidden.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Core.OfficeVisuals;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Runtime.TimeVisuals;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/ReversedTimeAnomalyProvider")]
    public class ReversedTimeAnomaly : AnomalyProvider
    {
        public override AnomalyController GetAnomalyController() => new Controller(this);
        
        private class Controller : AnomalyController
        {
            public Controller(AnomalyProvider root) : base(root)
            {
                
            }

            public override void BeginActivationProcess(Action<AnomalyEndResult> onComplete)
            {
                var visuals = GameModulesHandler.GameModules.GetModule<OfficeVisualsGameModule>().clockVisual;
                // The direction change is immediate, so there is nothing to wait for before
                // reporting Success.
                visuals.SetDirection(ClockVisual.ClockDirection.Reversed);
                    
                onComplete?.Invoke(AnomalyEndResult.Success);
            }

            public override void Hide()
            {
                var visuals = GameModulesHandler.GameModules.GetModule<OfficeVisualsGameModule>().clockVisual;
                // Hide always sets Forward, whatever direction the clock had before activation.
                visuals.SetDirection(ClockVisual.ClockDirection.Forward);
            }
        }
    }
}
