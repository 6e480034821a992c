/*
 * Combines several anomaly providers into one. The controller builds a child controller for each
 * configured provider, starts them together, and forwards Interrupt and Hide to all of them.
 */
using System.Linq;
using System;
using MiteZa.Core;
using MiteZa.GameModules;
using UnityEngine;
using TrustYourDoctor.Core.SanitySystem;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/MultiAnomalies")]
    public class MultiAnomaly : AnomalyProvider
    {
        [SerializeField] private AnomalyProvider[] anomalies;
        
        public override AnomalyController GetAnomalyController() => new Controller(this);

        private class Controller : AnomalyController
        {
            private AnomalyController[] controllers;
            private Action<AnomalyEndResult> onComplete;
            
            public Controller(AnomalyProvider root) : base(root)
            {
                // Child controllers are created once, here, one per entry in anomalies.
                controllers = (BoundProvider as MultiAnomaly).anomalies.Select(a => a.GetAnomalyController()).ToArray();
            }

            public override void BeginActivationProcess(Action<AnomalyEndResult> onComplete)
            {
                this.onComplete = onComplete;
                foreach (var c in controllers)
                    c.BeginActivationProcess(Complete);
            }

            private void Complete(AnomalyEndResult result)
            {
                // Only a Success result is forwarded, and onComplete is cleared after the first
                // one. The caller is therefore told once, by whichever child succeeds first. If no
                // child succeeds, the caller is never told.
                if (result != AnomalyEndResult.Success)
                    return;
                
                onComplete?.Invoke(result);
                onComplete = null;
            }

            public override void Interrupt()
            {
                foreach (var c in controllers)
                    c.Interrupt();
            }

            public override void Hide()
            {
                foreach (var c in controllers)
                    c.Hide();
            }
        }
    }
}
