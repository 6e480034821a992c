/*
 * Base class for text punishment effects. On start it passes itself and a strength based on sanity
 * to the text module; on end it resets the text effect.
 */
using MiteZa.GameModules;
using TrustYourDoctor.TextSystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    public abstract class ManipulatorTextEffect : ManipulatorEffect
    {
        /// <summary>
        /// Subclasses choose which text category this effect affects.
        /// </summary>
        public abstract TextAffectCategory TextAffectCategory { get; }

        public override void StartEffect()
        {
            // Sanity is scaled by 0.01 and then clamped to the range 0.4 to 1. For example, 25
            // gives 0.25, which is raised to 0.4, and 120 gives 1.2, which is capped at 1.
            float sanity = MiteZa.GameModules.GameModulesHandler.GameModules.GetModule<TrustYourDoctor.Core.SanitySystem.SanityModule>().SanityValue * 0.01f;
            sanity = Mathf.Clamp(sanity, 0.4f, 1f);
            GameModulesHandler.GameModules.GetModule<TextModule>().SetTextEffect(this, sanity);
        }

        public override void EndEffect()
        {
            GameModulesHandler.GameModules.GetModule<TextModule>().ResetTextEffect();
        }
    }
}
