/*
 * Moves one float parameter of an Animator toward a target at a constant speed, using a coroutine
 * run on a host MonoBehaviour. targetValue holds the end value of the running or last tween, and
 * delta holds the speed in units per second. TweenTo can start a tween, retarget the running one,
 * or restart from the previous end value. The Animator setter snaps a newly assigned animator to
 * that end value.
 */
using UnityEngine;
using System.Collections;

public class AnimatorTween {
    private Animator animator;
    private readonly int paramHash;
    private float targetValue, delta;
    private readonly MonoBehaviour mb;
    private Coroutine tweenRoutine;

    public Animator Animator {
        get => animator;
        set {
            animator = value;
            animator.SetFloat (paramHash, targetValue);
        }
    }

    public AnimatorTween(MonoBehaviour mb, Animator animator, string parameter) {
        this.mb = mb;
        this.animator = animator;
        paramHash = Animator.StringToHash (parameter);
        targetValue = animator.GetFloat (paramHash);
    }

    public void TweenTo(float target, float duration = 1f, bool waitForFinish = false) {
        if (target == targetValue) {
            return;
        }

        void StartNewTween() {
            // Speed is distance over duration. For example, targetValue 0, target 2 and duration
            // 0.5 give delta 4 per second.
            delta = Mathf.Abs (targetValue - target) / duration;
            StartTween (target);
        }

        if (tweenRoutine == null) {
            StartNewTween ();
        } else if (waitForFinish) {
            // The running coroutine is kept. It reads targetValue and delta every frame, so it
            // turns toward the new target at the new speed.
            delta = Mathf.Abs (animator.GetFloat (paramHash) - target) / duration;
            targetValue = target;
        } else {
            mb.StopCoroutine (tweenRoutine);
            // The old tween is cut off at its end value, so the new tween measures and starts from
            // there.
            animator.SetFloat (paramHash, targetValue);
            StartNewTween ();
        }
    }

    void StartTween(float target) {
        tweenRoutine = mb.StartCoroutine (E_ValueTween (target));
    }

    IEnumerator E_ValueTween(float target) {
        var currentValue = targetValue;
        targetValue = target;
        while (currentValue != targetValue) {
            currentValue = Mathf.MoveTowards (currentValue, targetValue, delta * Time.deltaTime);
            animator.SetFloat (paramHash, currentValue);
            yield return null;
        }

        tweenRoutine = null;
    }
}
