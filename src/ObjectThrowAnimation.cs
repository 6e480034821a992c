/*
 * Moves the object along a ballistic arc from its current position to a target over a set
 * duration. A DOTween tween drives an elapsed-time value, and each update evaluates a constant
 * horizontal velocity plus a vertical motion under gravity. The object is turned to face its
 * direction of travel. The tween uses this component as its target, so OnDestroy can kill it.
 */
using DG.Tweening;
using UnityEngine;

public class ObjectThrowAnimation : MonoBehaviour
{
    public float gravity = 9.81f;
    
    private void OnDestroy()
    {
        // Kills tweens whose target is this component, which is set by SetTarget below, so none
        // keep moving a destroyed transform.
        DOTween.Kill(this);
    }

    public Tween ThrowOverTime(Vector3 targetPosition, float duration)
    {
       Vector3 initPosition = transform.position;
       Vector3 prevPosition = initPosition;
       
       // Removing y leaves only the ground-plane offset, which is covered at constant speed.
       Vector3 horizontalVector = targetPosition - initPosition;
       horizontalVector.y = 0;
       
       float horizontalDistance = horizontalVector.magnitude;
       float horizontalVelocity = horizontalDistance / duration;
       Vector3 horizontalDir = horizontalVector / horizontalDistance;
       
       float verticalDistance = targetPosition.y - initPosition.y;
       // Chosen so that v·T − g·T²/2 equals verticalDistance at t = T. For example, a level throw
       // (0) with g 9.81 and T 1 gives v 4.905 and a peak of about 1.23 at t 0.5.
       float verticalVelocity = (verticalDistance + gravity * duration * duration / 2) / duration;

       
       float time = 0;
       // Tweens time from 0 to duration over duration seconds with linear easing, so time equals
       // elapsed seconds.
       return DOTween.To(() => time,
                         x =>
                         {
                             time = x;
                             
                             
                             Vector3 newPosition = initPosition + 
                                                   Vector3.up * (verticalVelocity * time - gravity * time * time / 2)
                                                   + horizontalDir * (horizontalVelocity * time);
                             
                             transform.position = newPosition;
                             // Faces along the step since the last update, so the object points
                             // along the arc.
                             transform.forward = newPosition - prevPosition;
                             
                             prevPosition = newPosition;
                             
                         }, 
                         duration, duration)
                     .SetEase(Ease.Linear)
                     .SetTarget(this);
    }
}
