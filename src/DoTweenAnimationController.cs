using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the DoTweenAnimations of an object by key, e.g. "activation", "inject" and
/// "deactivation" on the syringe.
/// </summary>
public class DoTweenAnimationController : MonoBehaviour
{
    [Serializable]
    public class KeyedAnimation
    {
        public string key;
        public DoTweenAnimation animation;
    }

    /// <summary>
    /// Called when the animation starts and when it ends; either may be left null.
    /// </summary>
    public struct DoTweenAnimationCallback
    {
        public Action startAction;
        public Action endAction;
    }

    [SerializeField] private List<KeyedAnimation> animations = new List<KeyedAnimation>();

    public void Play(string key, DoTweenAnimationCallback callback = default)
    {
        DoTweenAnimation animation = GetAnimation(key);
        if (animation != null)
        {
            animation.PlayAnimation(callback.startAction, callback.endAction);
        }
    }

    /// <summary>
    /// Hands the context to the animation first, which checks its type in OnContextSet.
    /// </summary>
    public void PlayWithContext(string key, object context, DoTweenAnimationCallback callback)
    {
        DoTweenAnimation animation = GetAnimation(key);
        if (animation == null)
        {
            return;
        }

        animation.SetContext(context);
        animation.PlayAnimation(callback.startAction, callback.endAction);
    }

    private DoTweenAnimation GetAnimation(string key)
    {
        DoTweenAnimation animation = animations.Find(x => x.key == key)?.animation;
        if (animation == null)
        {
            Debug.LogWarning($"DoTweenAnimationController on {name} has no animation \"{key}\"");
        }

        return animation;
    }
}
