/*
 * An asset base for coroutine subroutines. Subclasses implement BeginSubroutine. RunSubroutine
 * starts a wrapper coroutine on the GameModuleManager singleton, because a ScriptableObject cannot
 * host coroutines itself. The wrapper runs the subroutine to its end and then calls onComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiteZa.Core;
using UnityEngine;

namespace TrustYourDoctor.Core.Subroutines
{
    public abstract class SubroutineBase : ScriptableObject
    {
        public abstract IEnumerator BeginSubroutine(SubroutineContext context = null);

        public virtual void RunSubroutine(Action onComplete, SubroutineContext context = null)
        {
            Singleton<MiteZa.GameModules.GameModuleManager>.Instance.StartCoroutine(E_SubroutineInternal(onComplete, context));
        }
        protected virtual IEnumerator E_SubroutineInternal(Action onComplete, SubroutineContext context = null)
        {
            // Unity runs a yielded IEnumerator as a nested coroutine, so onComplete waits until it
            // finishes.
            yield return BeginSubroutine(context);
            onComplete?.Invoke();
        }
    }

    /// <summary>
    /// An empty serializable base for per-call data handed to a subroutine.
    /// </summary>
    [Serializable]
    public abstract class SubroutineContext
    {
    }
}
