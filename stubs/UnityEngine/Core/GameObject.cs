// Stand-in for the Unity engine's game object (UnityEngine.GameObject), written for this project's scripts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;        // a loaded prefab template: never active, not in a scene
        internal int sceneHandle;
        bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool asset, params Type[] types)
        {
            this.name = name;
            isAsset = asset;
            EngineHost.EnsureStarted();
            if (!asset)
            {
                sceneHandle = SceneManager.ActiveHandle;
                EngineHost.gameObjects.Add(this);
            }
            var t = types != null && types.Any(x => typeof(RectTransform).IsAssignableFrom(x)) ? new RectTransform() : new Transform();
            Attach(t);
            if (types != null)
                foreach (var type in types)
                    if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (!isAsset && c is MonoBehaviour mb) EngineHost.behaviours.Add(mb);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        /// <summary>
        /// The setter stores any string, unlike Unity, which throws a UnityException when the tag
        /// is not one defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeSelf => active;
        internal void SetActiveRaw(bool value) => active = value;
        public bool activeInHierarchy => !destroyed && ActiveInTree && !transform.root.gameObject.isAsset;
        internal bool ActiveInTree => active && (transform.parent == null || transform.parent.gameObject.ActiveInTree);   // a prefab template counts as active here

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool before = activeInHierarchy;
            active = value;
            if (activeInHierarchy != before) Lifecycle.HierarchyActiveChanged(this, !before);
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                {
                    var old = transform;
                    var rt = new RectTransform();
                    rt.go = this;
                    rt.CopyFrom(old);
                    // converted in place: same parent, sibling index and children
                    rt.parentT = old.parentT;
                    if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
                    foreach (var child in old.children) { child.parentT = rt; rt.children.Add(child); }
                    components[0] = rt;
                    old.destroyed = true;
                    return rt;
                }
                return transform;
            }
            // No DisallowMultipleComponent check is made here, so a second copy of such a
            // component is attached, unlike Unity, which refuses it and returns null.
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
            if (activeInHierarchy) Lifecycle.Activate(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        IEnumerable<Component> Live(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c));

        public Component GetComponent(Type type) => Live(type).FirstOrDefault();
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public bool TryGetComponent<T>(out T component)
        {
            var c = GetComponent(typeof(T));
            component = c != null ? (T)(object)c : default;
            return c != null;
        }
        public T[] GetComponents<T>() => Live(typeof(T)).Cast<T>().ToArray();

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !ActiveInTree) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false) => SelfAndDescendants(includeInactive).SelectMany(g => g.Live(type)).FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => SelfAndDescendants(includeInactive).SelectMany(g => g.Live(type)).ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.ActiveInTree) yield return t.gameObject;
        }
        public Component GetComponentInParent(Type type, bool includeInactive = false) => SelfAndAncestors(includeInactive).SelectMany(g => g.Live(type)).FirstOrDefault();
        public T GetComponentInParent<T>(bool includeInactive = false) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
    }
}
