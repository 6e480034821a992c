/*
 * A pooled MonoBehaviour holds a settable reference to its Pool<T> and exposes Release.
 */
using UnityEngine;
using com.MiteZa.Misc;

namespace com.MiteZa.Misc {
    public interface IPoolItem<T> where T : MonoBehaviour {
        Pool<T> Pool { get; set; }

        public void Release();
    }
}
