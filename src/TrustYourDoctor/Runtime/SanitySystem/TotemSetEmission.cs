/*
 * A totem step that plays an optional FMOD sound at the totem's position, then tweens the eye
 * emission to target over duration and waits for the tween to finish.
 */
using System;
using System.Collections;
using DG.Tweening;
using FMODUnity;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [Serializable]
    public class TotemSetEmission : TotemStepSequence
    {
        [SerializeField] private EventReference sound;
        [SerializeField] private float target;
        [SerializeField] private float duration;
        
        public override IEnumerator E_Seq()
        {
            var totem = Totem;
            // An unset sound reference is skipped.
            if (!sound.IsNull)
                AudioManager.instance.PlayOneShot(sound, totem.transform.position);
            yield return totem.EyesEmissionControl.SetEmission(target, duration).WaitForCompletion();
        }
    }
}
