/*
 * A DOTween animation that moves the object in local space to targetPoint over 1.5 seconds and
 * yields until the sequence completes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Level.VileEffect
{
    public class MoveAnimation : DoTweenAnimation
    {
        [SerializeField] private Vector3 targetPoint;

        protected override IEnumerator EAnimation()
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(transform.DOLocalMove(targetPoint, 1.5f));
            yield return sequence.WaitForCompletion();
        }
    }
}
