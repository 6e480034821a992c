/*
 * Base for modules kept as ScriptableObject instances. The container calls the empty virtual
 * hooks. A ScriptableObject cannot run coroutines itself, so coroutine calls go through the
 * GameModuleManager singleton.
 */
using System.Collections;
using MiteZa.Core;
using UnityEngine;

namespace MiteZa.GameModules
{
    public abstract class GameModule : ScriptableObject
    {
        public virtual void Start()
        {

        }

        public virtual void End()
        {
        }

        public virtual void Tick()
        {

        }

        public virtual void OnGUI()
        {
        }

        public virtual void OnDrawGizmos()
        {
        }
        
        public Coroutine StartCoroutine(IEnumerator coroutine)
        {
            return Singleton<GameModuleManager>.Instance.StartCoroutine(coroutine);
        }

        /// <summary>
        /// TryStopCoroutine ignores a null handle.
        /// </summary>
        public void StopCoroutine(Coroutine coroutine)
        {
            Singleton<GameModuleManager>.Instance.TryStopCoroutine(coroutine);
        }
    }
}
