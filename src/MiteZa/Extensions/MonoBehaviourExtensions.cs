using System;
using System.Collections;
using UnityEngine;

namespace MiteZa.Extensions
{
    /// <summary>
    /// Delayed calls run as coroutines on the given behaviour. The returned Coroutine can be passed
    /// to StopCoroutine to cancel the call; the call is also dropped when the behaviour's object is
    /// deactivated or destroyed first.
    /// </summary>
    public static class MonoBehaviourExtensions
    {
        public static Coroutine DoAfterTime(this MonoBehaviour source, float seconds, Action action)
        {
            return source.StartCoroutine(EDoAfter(new WaitForSeconds(seconds), action));
        }

        /// <summary>
        /// Counts real time, so it runs on while the game is paused with timeScale 0.
        /// </summary>
        public static Coroutine DoAfterUnscaledTime(this MonoBehaviour source, float seconds, Action action)
        {
            return source.StartCoroutine(EDoAfter(new WaitForSecondsRealtime(seconds), action));
        }

        /// <summary>
        /// The condition is checked once per frame, starting in the frame of the call.
        /// </summary>
        public static Coroutine DoAfterConditionIsTrue(this MonoBehaviour source, Func<bool> condition, Action action)
        {
            return source.StartCoroutine(EDoAfter(new WaitUntil(condition), action));
        }

        public static Coroutine DoAtTheEndOfFrame(this MonoBehaviour source, Action action)
        {
            return source.StartCoroutine(EDoAfter(new WaitForEndOfFrame(), action));
        }

        public static Coroutine DoAfterOneFrame(this MonoBehaviour source, Action action)
        {
            return source.StartCoroutine(EDoAfter(null, action));
        }

        /// <summary>
        /// Calls the action once per frame for as long as the condition holds; a condition that
        /// is always true keeps it going until the coroutine is stopped.
        /// </summary>
        public static Coroutine DoWhile(this MonoBehaviour source, Func<bool> condition, Action action)
        {
            return source.StartCoroutine(EDoWhile(condition, action));
        }

        private static IEnumerator EDoAfter(object wait, Action action)
        {
            yield return wait;
            action?.Invoke();
        }

        private static IEnumerator EDoWhile(Func<bool> condition, Action action)
        {
            while (condition())
            {
                action?.Invoke();
                yield return null;
            }
        }
    }
}
