/*
 * Plays the injection: the syringe jumps to a point just above the current patient's syringe
 * point, aligns with it, is parented to it and pushed in. The syringe is then emptied and, after a
 * pause, InjectedAction runs before the syringe goes back to its earlier parent and the camera is
 * unlocked.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class SyringeInjectAnimation : DoTweenAnimation
    {
        public class AnimationContext
        {
            public System.Action InjectedAction;
        }

        private AnimationContext _animationContext;

        protected override void OnContextSet()
        {
            if (_context is not AnimationContext animationContext)
            {
                throw new Exception("Context of SyringeInjectAnimation is incorrect");
            }

            _animationContext = animationContext;
        }

        protected override IEnumerator EAnimation()
        {
            var syringe = GetComponent<Syringe>();

            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();

            // Needs a visitor inside who is an IPatient and whose view has a syringe point;
            // otherwise it stops before any movement.
            if (!visitorModule.TryGetInsideProcess(out VisitorProcess visitorProcess) || visitorProcess.Visitor is not IPatient)
            {
                Debug.LogError("Not a patient!");
                yield break;
            }
            
            var syringePoint = visitorProcess.CharacterView.syringePoint;
            // The original parent is saved because the sequence reparents the syringe under the
            // syringe point.
            var syringeParent = syringe.transform.parent;
            
            if (!syringePoint)
            {
                Debug.LogError("Syringe point not found");
                yield break;
            }
            
            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            cameraModule.isLocked = true;
            transform.DOKill();

            var animationSequence = DOTween.Sequence();
            // First 0.8 s: jump to 0.1 units along the point's up axis and rotate to match; next 1
            // s: slide onto the point, reparenting when that move starts.
            animationSequence.Append(transform.DOJump(syringePoint.position + syringePoint.up * 0.1f, 0.3f, 1, 0.8f))
                .Join(transform.DORotate(syringePoint.rotation.eulerAngles, 0.8f))
                .Append(transform.DOMove(syringePoint.position, 1).OnPlay(() =>
                {
                    transform.SetParent(syringePoint);
                }));
            
            yield return animationSequence.WaitForCompletion();
            
            syringe.DoEmptyAll();
            
            // The medicine is applied 0.8 s after emptying starts; the emptying itself is not
            // awaited.
            yield return new WaitForSeconds(0.8f);
            
            _animationContext.InjectedAction?.Invoke();
            
            syringe.transform.SetParent(syringeParent);
            
            cameraModule.isLocked = false;
            yield return null;
        }
    }
}
