/*
 * A totem step that turns the totem toward the front or the back, as the front field says, and
 * waits for the DOTween tween to complete.
 */
using System;
using System.Collections;
using DG.Tweening;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [Serializable]
    public class TotemRotate : TotemStepSequence
    {
        [SerializeField] private bool front;
        
        public override IEnumerator E_Seq()
        {
            var totem = Totem;
            yield return (front ? totem.RotateToFace() : totem.RotateToBack()).WaitForCompletion();
        }
    }
}
