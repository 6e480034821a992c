/*
 * A punishment effect that starts the tool box's vile effect when it starts and ends that effect
 * when it ends.
 */
using MiteZa.Core;
using TrustYourDoctor.Core.GameItems;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenuAttribute(menuName = "TrustYourDoctor/Sanity/Punishment/Punishment")]
    public class ManipulatorToolEffect : ManipulatorEffect
    {
        public override void StartEffect()
        {
            Singleton<GameInventories>.Instance.toolBox.StartVileEffect();
        }

        public override void EndEffect()
        {
            Singleton<GameInventories>.Instance.toolBox.EndVileEffect();
        }
    }
}
