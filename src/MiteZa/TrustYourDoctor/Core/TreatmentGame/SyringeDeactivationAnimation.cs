/*
 * Returns the syringe to its slot in the doctor's inventory with a jump and rotation, killing any
 * earlier transform tweens first.
 */
using System.Collections;
using MiteZa.Core;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class SyringeDeactivationAnimation : DoTweenAnimation
    {
        protected override IEnumerator EAnimation()
        {
            var syringe = GetComponent<Syringe>();
            transform.DOKill();
            // The target is the inventory item point registered for this syringe.
            var gameItemPoint = Singleton<GameInventories>.Instance.doctorItems.GetItemPoint(syringe);

            var animationSequence = DOTween.Sequence();
            animationSequence
                .Append(syringe.transform.DOJump(gameItemPoint.transform.position, 1, 1, 0.5f))
                .Join(syringe.transform.DORotate(gameItemPoint.transform.rotation.eulerAngles, 0.3f))
                .SetTarget(transform)
                .SetAutoKill(false);
            
            yield return animationSequence.WaitForCompletion();
            
            // Auto-kill is off, so a sequence that finished normally is still active and is killed
            // here.
            if (animationSequence.IsActive())
            {
                animationSequence.Kill();
            }
        }
    }
}
