/*
 * Base component that keeps one live instance per type T in a static field. A later copy destroys
 * its own GameObject in Awake, and the kept instance can optionally persist across scene loads.
 */
using UnityEngine;

namespace MiteZa.Core
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance;
        protected bool isInstanced;

        [SerializeField]
        private bool dontDestroy;

        private void Awake()
        {
            if (!Instance)
            {
                Instance = this as T;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            isInstanced = true;

            if (dontDestroy)
            {
                // DontDestroyOnLoad applies only to root objects, so the object is detached first.
                transform.SetParent(null);
                DontDestroyOnLoad(gameObject);
            }

            AfterAwake();
        }

        protected virtual void OnDestroy()
        {
            BeforeDestroy();
            // Only the registered instance clears Instance, so destroying a rejected duplicate
            // leaves the original in place.
            if (isInstanced)
            {
                Instance = null;
            }
        }

        protected virtual void AfterAwake()
        {
        }

        protected virtual void BeforeDestroy()
        {
        }
    }
}
