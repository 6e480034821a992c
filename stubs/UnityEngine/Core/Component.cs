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
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.CompareTag(tag);

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent(Type type, out Component component) => go.TryGetComponent(type, out component);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => go.GetComponents(results);
        public Component GetComponentInChildren(Type t, bool includeInactive = false) => go.GetComponentInChildren(t, includeInactive);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => go.GetComponentsInChildren(t, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => go.GetComponentsInChildren(includeInactive, result);
        public void GetComponentsInChildren<T>(List<T> result) => go.GetComponentsInChildren(result);
        public Component GetComponentInParent(Type t, bool includeInactive = false) => go.GetComponentInParent(t, includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
        public Component[] GetComponentsInParent(Type t, bool includeInactive = false) => go.GetComponentsInParent(t, includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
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
        public bool useGUILayout { get; set; } = true;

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

        public static void print(object message) => Debug.Log(message);
    }
}
