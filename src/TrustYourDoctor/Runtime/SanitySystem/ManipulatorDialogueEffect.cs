/*
 * A text manipulator effect asset that targets the Dialogue text category; its start and end
 * behaviour comes from ManipulatorTextEffect.
 */
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Punishment/Dialogue")]
    public sealed class ManipulatorDialogueEffect : ManipulatorTextEffect
    {
        public override TextAffectCategory TextAffectCategory => TextAffectCategory.Dialogue;
    }
}
