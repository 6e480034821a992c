/*
 * An anomaly asset that, on activation, swaps the character definition of the visitor currently
 * outside for a configured prefab, and restores the original on Hide or Interrupt. Each controller
 * owns its own CharacterSwitcher. The switcher is created in BeginActivationProcess and cleared in
 * Hide, so a second Hide does nothing.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/CharacterViewAnomaly")]
    public class CharacterTransformationAnomaly : AnomalyProvider
    {
        [SerializeField] 
        private CharacterDefinitionComponent prefab;
        
        public override AnomalyController GetAnomalyController()
        {
            return new Controller(this);
        }

        private class Controller : AnomalyController
        {
            public Controller(AnomalyProvider root) : base(root)
            {
            }

            private CharacterSwitcher switcher;

            public override void BeginActivationProcess(Action<AnomalyEndResult> onComplete)
            {
                // With no visitor outside, an error is logged and onComplete is never called.
                if (!GameModulesHandler.GameModules.GetModule<TrustYourDoctor.Core.PatientAcceptance.VisitorModule>().TryGetOutsideProcess(out TrustYourDoctor.Core.PatientAcceptance.VisitorProcess visitorProcess))
                {
                    Debug.LogError("Kekw");
                    return;
                }
                switcher = new CharacterSwitcher(visitorProcess.CharacterView,
                    ((CharacterTransformationAnomaly)BoundProvider).prefab);
                switcher.SetCharacterDefAlternate();
                // Success is reported right after the swap is applied.
                onComplete?.Invoke(AnomalyEndResult.Success);
            }

            public override void Hide()
            {
                if (switcher == null)
                    return;
                switcher.SetCharacterDefOriginal();
                // Clearing the switcher makes later Hide or Interrupt calls do nothing.
                switcher = null;
            }

            public override void Interrupt()
            {
                Hide();
            }
        }
    }
}
