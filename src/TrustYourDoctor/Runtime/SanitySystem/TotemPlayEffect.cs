/*
 * A totem step that plays the totem's activation effect and waits until the effect calls back; if
 * the callback never runs, the step never finishes.
 */
using System.Collections;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    public class TotemPlayEffect : TotemStepSequence
    {
        public override IEnumerator E_Seq()
        {
            var complete = false;
            Totem.ActivationEffect.PlayEffect(() => complete = true);
            yield return new WaitUntil(() => complete);
        }
    }
}
