/*
 * A text manipulator effect asset that targets the Codex text category; its start and end
 * behaviour comes from ManipulatorTextEffect.
 */
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Punishment/Codex")]
    public sealed class ManipulatorCodexEffect : ManipulatorTextEffect
    {
        public override TextAffectCategory TextAffectCategory => TextAffectCategory.Codex;
    }
}
