/*
 * Reuses instances of a MonoBehaviour prefab. The free list holds inactive copies and the used
 * list holds handed-out ones. Add clones the prefab inactive under the container into free.
 * GetNext and GetAtPosition take the first free copy, or add one, then activate it and move it to
 * used. Release deactivates a copy and moves it back. A prefab must be set, by Initialize or the
 * inspector, before Add runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.MiteZa.Misc
{
    [System.Serializable]
    public class Pool<T> where T : MonoBehaviour
    {
        [System.Serializable]
        public struct PoolInfo
        {
            public T prefab;
            public Transform container;

            public PoolInfo(T argPrefab, Transform argContainer = null)
            {
                // With no container given, a new root GameObject named after T parents the
                // instances.
                if (argContainer == null)
                {
                    argContainer = new GameObject($"PoolContainer[{typeof(T)}]").transform;
                }

                prefab = argPrefab;
                container = argContainer;
            }

            public override string ToString()
            {
                // Reports only whether prefab and container are set, such as "True False".
                return $"{prefab != null} {container != null}";
            }
        }

        [SerializeField] private PoolInfo poolInfo;

        public List<T> used = new();
        public List<T> free = new();
        /// <summary>
        /// Unity's bool conversion is false when the prefab is unset or destroyed.
        /// </summary>
        public bool IsValid => poolInfo.prefab;
        public T Prefab => poolInfo.prefab;
        public Transform Container => poolInfo.container;

        public void Initialize(T argPrefab, Transform argContainer = null, int argInitialCount = 5)
        {
            poolInfo = new PoolInfo(argPrefab, argContainer);
            Allocate(argInitialCount);
        }

        public bool HasCard(T argCard)
        {
            return used.Contains(argCard);
        }

        public T GetNext()
        {
            // When free is empty, Add puts the new copy into free, so the Remove below serves both
            // branches.
            T item = free.Count > 0 ? free.First() : Add();
            item.gameObject.SetActive(true);
            used.Add(item);
            free.Remove(item);
            return item;
        }

        public T GetAtPosition(Vector3 position)
        {
            T item = free.Count > 0 ? free.First() : Add();
            item.transform.position = position;
            item.gameObject.SetActive(true);
            used.Add(item);
            free.Remove(item);
            return item;
        }

        public T Add()
        {
            poolInfo.container ??= new GameObject($"PoolContainer[{typeof(T)}]").transform;

            var item = Object.Instantiate(poolInfo.prefab, poolInfo.container);
            item.gameObject.SetActive(false);

            if (item is IPoolItem<T> poolItem)
            {
                poolItem.Pool = this;
            }

            free.Add(item);
            return item;
        }

        public void Release(T argItem)
        {
            argItem.gameObject.SetActive(false);

            // Only items found in used go back to free, so releasing twice or releasing a foreign
            // item adds no duplicate. The item is deactivated either way.
            if (used.Remove(argItem))
            {
                free.Add(argItem);
            }
        }

        public void ReleaseAll()
        {
            // Iterates a copy because Release removes items from used.
            foreach (var item in used.ToArray())
            {
                Release(item);
            }
        }

        public void Allocate(int argCount)
        {
            for (var i = 0; i < argCount; i++)
            {
                Add();
            }
        }

        public override string ToString()
        {
            return poolInfo.ToString();
        }
    }
}
