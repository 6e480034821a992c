using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the scripted tween animations. A subclass writes its steps in EAnimation; PlayAnimation
/// runs them as a coroutine on this object, between the start and end callbacks. An optional
/// context, set by DoTweenAnimationController before playing, is handed to OnContextSet.
/// </summary>
public class DoTweenAnimation : MonoBehaviour
{
    protected object _context;

    private Coroutine _animationRoutine;

    public void SetContext(object argContext)
    {
        _context = argContext;
        OnContextSet();
    }

    /// <summary>
    /// Playing again while a run is in progress stops that run, and its end callback is dropped.
    /// The end callback also never runs if the object is deactivated or destroyed before the end.
    /// </summary>
    public void PlayAnimation(Action animationStarted = null, Action animationEnded = null)
    {
        if (_animationRoutine != null)
        {
            StopCoroutine(_animationRoutine);
        }

        _animationRoutine = StartCoroutine(EPlay(animationStarted, animationEnded));
    }

    private IEnumerator EPlay(Action animationStarted, Action animationEnded)
    {
        animationStarted?.Invoke();
        yield return EAnimation();
        _animationRoutine = null;
        animationEnded?.Invoke();
    }

    protected virtual IEnumerator EAnimation()
    {
        yield break;
    }

    protected virtual void OnContextSet()
    {
    }
}
