// Stand-in for the Unity engine's components (UnityEngine.Component, Behaviour, MonoBehaviour), written for this project's scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool enabledSelf = true;
        internal bool onEnableCalled;

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                if (go == null || !go.activeInHierarchy || destroyed) return;
                if (value) Lifecycle.Enable(this); else Lifecycle.Disable(this);
            }
        }
        internal void SetEnabledRaw(bool value) => enabledSelf = value;
        public bool isActiveAndEnabled => enabledSelf && go != null && go.activeInHierarchy && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!", this);
                return null;
            }
            return Coroutines.Start(this, routine);
        }
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.root == routine);
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => c == routine);
        public void StopAllCoroutines() => Coroutines.Stop(this, c => true);
    }
}
