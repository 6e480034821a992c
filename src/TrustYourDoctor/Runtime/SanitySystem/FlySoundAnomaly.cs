/*
 * Defines a fly sound anomaly asset whose controller takes no action. Activation neither changes
 * the scene nor calls onComplete, Hide is empty, and Interrupt delegates to Hide.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/FlySoundAnomaly")]
    public class FlySoundAnomaly : AnomalyProvider
    {
        /// <summary>
        /// Each call builds a new controller bound to this asset.
        /// </summary>
        public override AnomalyController GetAnomalyController() => new Controller(this);

        private class Controller : AnomalyController
        {
            public Controller(AnomalyProvider root) : base(root)
            {
            }

            public override void BeginActivationProcess(System.Action<AnomalyEndResult> onComplete)
            {
            }

            public override void Hide()
            {
            }

            public override void Interrupt()
            {
                Hide();
            }
        }
    }
}
