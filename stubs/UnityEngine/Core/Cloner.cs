// Stand-in for the Unity engine's object copying (Object.Instantiate) and serialized-field rules, written for this project's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    static class SerializedFields
    {
        static readonly Dictionary<(Type, bool), FieldInfo[]> cache = new Dictionary<(Type, bool), FieldInfo[]>();
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(GameObject) };

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;

        // a type whose fields the engine would write out (class or struct)
        internal static bool IsComposite(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || IsList(t) || t.IsPointer) return false;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace != null && t.Namespace.StartsWith("UnityEngine")
                   || t.IsClass && ManagedReferenceTypes.Any(b => b.IsAssignableFrom(t));
        }

        // the declared types of [SerializeReference] fields: the engine writes the fields of whatever class such a field holds
        internal static readonly HashSet<Type> ManagedReferenceTypes = new HashSet<Type>();

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            var e = ElementType(t);
            if (e != null) return (t.IsArray ? t.GetArrayRank() == 1 : true) && ElementType(e) == null && IsSerializableType(e);
            return IsComposite(t) && !t.IsAbstract;
        }

        internal static bool IsSerializeReference(FieldInfo f) => f.IsDefined(typeof(SerializeReference), false);

        internal static FieldInfo[] Get(Type type, bool root)
        {
            root = root || typeof(Object).IsAssignableFrom(type);
            if (cache.TryGetValue((type, root), out var r)) return r;
            var list = new List<FieldInfo>();
            if (root || IsComposite(type))
            {
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !engineBases.Contains(t); t = t.BaseType) chain.Insert(0, t);
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        bool sref = IsSerializeReference(f);
                        if (sref && (ElementType(f.FieldType) ?? f.FieldType) is var declared && declared != typeof(object)) ManagedReferenceTypes.Add(declared);
                        bool stub = t.Assembly == typeof(Object).Assembly;   // stand-in components keep their whole state
                        if (!stub && !f.IsPublic && !sref && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (sref ? !f.FieldType.IsValueType : IsSerializableType(f.FieldType)) list.Add(f);
                    }
            }
            return cache[(type, root)] = list.ToArray();
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    static class Cloner
    {
        internal sealed class Map : Dictionary<object, object> { public Map() : base(ReferenceEqualityComparer.Instance) { } }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Map();
            switch (original)
            {
                case GameObject go: return CloneTree(go, parent, worldSpace, position, rotation, map);
                case Component c: CloneTree(c.gameObject, parent, worldSpace, position, rotation, map); return (Object)map[c];
                case ScriptableObject so:
                    var copy = (ScriptableObject)SerializedFields.NewInstance(so.GetType());
                    copy.name = so.name + "(Clone)";
                    CopyFields(so, copy, map);
                    Lifecycle.AwakeAsset(copy);
                    return copy;
                default:
                    var o = original.CloneShallow();
                    o.name = original.name + "(Clone)";
                    return o;
            }
        }

        static GameObject CloneTree(GameObject src, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation, Map map)
        {
            var pairs = new List<(Component, Component)>();
            var root = Shell(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            foreach (var (s, d) in pairs)
            {
                if (s is Transform st) ((Transform)d).CopyFrom(st);
                else CopyFields(s, d, map);
                if (s is Behaviour sb) ((Behaviour)d).SetEnabledRaw(sb.enabled);
            }
            var rt = root.transform;
            if (parent != null)
            {
                rt.parentT = parent;
                parent.children.Add(rt);
            }
            if ((parent == null || worldSpace) && position == null)
            {
                rt.position = src.transform.position;
                rt.rotation = src.transform.rotation;
            }
            if (position != null) rt.position = position.Value;
            if (rotation != null) rt.rotation = rotation.Value;
            if (root.activeInHierarchy) Lifecycle.HierarchyActiveChanged(root, true);
            return root;
        }

        static GameObject Shell(GameObject src, Transform parent, Map map, List<(Component, Component)> pairs)
        {
            var go = src.transform is RectTransform ? new GameObject(src.name, false, typeof(RectTransform)) : new GameObject(src.name, false);
            go.tag = src.tag;
            go.layer = src.layer;
            go.SetActiveRaw(src.activeSelf);
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add((src.transform, go.transform));
            if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
            foreach (var c in src.components.Skip(1))
            {
                if (c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in src.transform.children.ToArray())
                Shell(child.gameObject, go.transform, map, pairs);
            return go;
        }

        internal static void CopyFields(object src, object dst, Map map)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in SerializedFields.Get(src.GetType(), true))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, SerializedFields.IsSerializeReference(f), map, 0));
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static object CopyValue(object value, Type declared, bool sref, Map map, int depth)
        {
            // A null field of a plain serializable class (no [SerializeReference]) stays null in
            // the copy here, whereas Unity has no null for such fields and gives the clone a new
            // default instance.
            if (value == null) return null;
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (depth > 10) return null;
            if (t.IsArray)
            {
                var a = (Array)value;
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), sref, map, depth + 1), i);
                return r;
            }
            if (SerializedFields.IsList(t))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) l.Add(CopyValue(item, t.GetGenericArguments()[0], sref, map, depth + 1));
                return l;
            }
            if (sref && !t.IsValueType && map.TryGetValue(value, out var shared)) return shared;
            if (!sref && !SerializedFields.IsComposite(t)) return t.IsValueType ? value : null;
            // The copy is built from the value's runtime type even without [SerializeReference];
            // Unity serializes such a field by its declared type, so a subclass instance comes
            // back as the declared class and loses the subclass's own fields.
            var copy = SerializedFields.NewInstance(t);
            if (sref && !t.IsValueType) map[value] = copy;
            (value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in SerializedFields.Get(t, false))
                f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, SerializedFields.IsSerializeReference(f), map, depth + 1));
            (copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return copy;
        }
    }
}
