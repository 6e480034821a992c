/*
 * A totem step that speaks a manipulator totem's last anomaly's miss notes. For any other totem,
 * or when there is no last anomaly, it ends at once.
 */
using System;
using System.Collections;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [Serializable]
    public class TotemSpeakAboutAnomaly : TotemStepSequence
    {
        public override IEnumerator E_Seq()
        {
            var totem = Totem;
            var lastAnomaly = (totem as CreaturesSystem.ManipulatorTotem)?.LastAnomaly;
            
            if (!lastAnomaly)
                yield break;

            yield return new TotemSpeaker().E_Speak(lastAnomaly.MissNotes, totem);
        }
    }
}
