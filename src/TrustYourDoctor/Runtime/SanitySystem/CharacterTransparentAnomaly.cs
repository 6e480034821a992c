/*
 * Fades out the character of the visitor who is currently outside, using the visitor module's
 * outside process, and reports success straight away. Hide and Interrupt fade the same stored view
 * back in.
 */
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    /// <summary>
    /// Makes visitor's character go transparent
    /// </summary>
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/CharacterTransparencyAnomaly")]
    public class CharacterTransparentAnomaly : AnomalyProvider
    {
        public override AnomalyController GetAnomalyController() => new Controller(this);

        private class Controller : AnomalyController
        {
            /// <summary>
            /// Set only after an outside process is found, so Hide does nothing if activation
            /// returned early.
            /// </summary>
            private CharacterView characterView;
            
            public Controller(AnomalyProvider root) : base(root)
            {
            }

            public override void BeginActivationProcess(System.Action<AnomalyEndResult> onComplete)
            {
                var module = MiteZa.GameModules.GameModulesHandler.GameModules.GetModule<VisitorModule>();
var result = module.TryGetOutsideProcess(out VisitorProcess process);
// With no visitor outside there is nothing to fade: an error is logged and onComplete is not
// called.
if (result == false)
{
    Debug.LogError("Nope");
    return;
}
var characterView = process.CharacterView;

                this.characterView = characterView;

                // The fade-out is given 0.1 and the fade-in in Hide is given 1.5, so the character
                // vanishes much faster than it returns.
                characterView.FadeOut(0.1f);

                onComplete?.Invoke(AnomalyEndResult.Success);
            }

            public override void Interrupt()
            {
                Hide();
            }

            public override void Hide()
            {
                if (characterView != null) characterView.FadeIn(1.5f);
            }
        }
    }
}
