/*
 * Moves the syringe onto the medicine's come point with a jump and rotation, then, only if the
 * sequence completed rather than being killed, assigns the medicine to the Syringe and runs the
 * success callback.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.GameItems;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class SyringeActivationAnimation : DoTweenAnimation
    {
        public class AnimationContext
        {
            public LiquidMedicineComponent medicineComponent;
            public System.Action successfullEndCallback;
        }

        private AnimationContext _animationContext;

        protected override void OnContextSet()
        {
            if (_context is not AnimationContext animationContext)
            {
                throw new Exception("Context of SyringeActivationAnimation is incorrect");
            }

            _animationContext = animationContext;
        }

        protected override IEnumerator EAnimation()
        {
            transform.DOKill();
            var medicineComponent = _animationContext.medicineComponent;
            
            var comePoint = medicineComponent.syringeComePoint.transform;
            
            var animationSequence = DOTween.Sequence();
            // SetTarget(transform) lets transform.DOKill calls elsewhere kill this sequence, and
            // auto-kill is off so it stays alive after completing.
            animationSequence
                .Append(transform.DOJump(comePoint.position, 0.2f, 1, 0.5f))
                .Join(transform.DORotate(comePoint.rotation.eulerAngles, 0.3f))
                .SetTarget(transform)
                .SetAutoKill(false);
            
            yield return animationSequence.WaitForCompletion();
            
            // A killed sequence also ends WaitForCompletion but is no longer active, so an
            // interrupted activation sets no medicine and skips the callback.
            if (animationSequence.IsActive())
            {
                animationSequence.Kill();
                
                GetComponent<Syringe>().SetMedicine(medicineComponent);
                
                _animationContext?.successfullEndCallback?.Invoke();
            }
        }
    }
}
