// Stand-in for the Unity engine's resource loading (UnityEngine.Resources), reading JSON data files, written for this project's scripts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static string RootDir => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void ClearCache() => cache.Clear();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var asset = LoadAsset(Normalize(path), systemTypeInstance);
            return Pick(asset, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = FindPath(Path.Combine(RootDir, Normalize(path)), true);
            var result = new List<Object>();
            if (dir != null)
                foreach (var file in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var rel = Path.GetRelativePath(RootDir, file);
                    rel = rel.Substring(0, rel.Length - 5).Replace('\\', '/');
                    var o = Pick(LoadAsset(rel, systemTypeInstance), systemTypeInstance);
                    if (o != null) result.Add(o);
                }
            var single = Load(path, systemTypeInstance);
            if (single != null && !result.Contains(single)) result.Add(single);
            return result.ToArray();
        }

        static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        static Object Pick(Object asset, Type type)
        {
            if (asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return go.GetComponent(type);
            return null;
        }

        // exact path first, then a case-insensitive match of each part
        static string FindPath(string full, bool directory)
        {
            if (directory ? Directory.Exists(full) : File.Exists(full)) return full;
            var rel = Path.GetRelativePath(RootDir, full);
            if (rel.StartsWith("..") || !Directory.Exists(RootDir)) return null;
            var cur = RootDir;
            var parts = rel.Split('/', '\\');
            for (int i = 0; i < parts.Length; i++)
            {
                bool last = i == parts.Length - 1;
                var entries = last && !directory ? Directory.GetFiles(cur) : Directory.GetDirectories(cur);
                cur = entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
                if (cur == null) return null;
            }
            return cur;
        }

        static Object LoadAsset(string path, Type requested)
        {
            if (cache.TryGetValue(path, out var cached) && !cached.destroyed) return cached;
            var file = FindPath(Path.Combine(RootDir, path + ".json"), false);
            if (file == null) return null;
            JObject json;
            try { json = JObject.Parse(File.ReadAllText(file)); }
            catch (Exception e) { Debug.LogException(e); return null; }
            var name = Path.GetFileName(path);
            try
            {
                if (json["components"] != null || json["children"] != null) return BuildPrefab(path, json, name);
                var type = json["type"] != null ? UnityJson.FindType((string)json["type"]) : requested;
                // a ScriptableObject, or a plain asset such as a blank render texture
                if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) { Debug.LogError("Resources: unknown asset type in " + file); return null; }
                var so = (Object)SerializedFields.NewInstance(type);
                so.name = name;
                cache[path] = so;
                if (json["data"] is JObject data) Populate(data, so, null);
                if (so is ScriptableObject asset) Lifecycle.AwakeAsset(asset);
                return so;
            }
            catch (Exception e)
            {
                Debug.LogException(new Exception("Resources: failed to load " + file, e));
                return null;
            }
        }

        static void Populate(JObject data, object target, GameObject prefab)
        {
            var prev = ObjectRefConverter.currentPrefab;
            ObjectRefConverter.currentPrefab = prefab;
            try
            {
                var serializer = JsonSerializer.Create(UnityJson.Settings(target.GetType(), true, false));
                using var reader = data.CreateReader();
                serializer.Populate(reader, target);
                FillDefaults(target, 0);
            }
            finally { ObjectRefConverter.currentPrefab = prev; }
        }

        // the engine's loaded data has no null serialized strings, lists, arrays or serializable class fields
        static void FillDefaults(object target, int depth)
        {
            if (target == null || depth > 7) return;
            foreach (var f in SerializedFields.Get(target.GetType(), depth == 0))
            {
                var t = f.FieldType;
                var value = f.GetValue(target);
                if (value == null && !SerializedFields.IsSerializeReference(f))
                {
                    if (t == typeof(string)) value = "";
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (SerializedFields.IsList(t) || SerializedFields.IsComposite(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(t);
                    if (value != null) f.SetValue(target, value);
                }
                if (value != null && !t.IsValueType && SerializedFields.IsComposite(t)) FillDefaults(value, depth + 1);
                else if (value is System.Collections.IList items)
                    foreach (var item in items) if (item != null && SerializedFields.IsComposite(item.GetType())) FillDefaults(item, depth + 1);
            }
        }

        static GameObject BuildPrefab(string path, JObject json, string fileName)
        {
            var pending = new List<(JObject data, object target)>();
            var root = BuildNode(json, null, pending, fileName);
            cache[path] = root;
            foreach (var (data, target) in pending) Populate(data, target, root);
            return root;
        }

        static GameObject BuildNode(JObject node, Transform parent, List<(JObject, object)> pending, string defaultName)
        {
            var comps = node["components"] as JArray ?? new JArray();
            bool rect = comps.Any(c => ((string)c["type"])?.EndsWith("RectTransform") == true);
            var go = rect ? new GameObject((string)node["name"] ?? defaultName, true, typeof(RectTransform)) : new GameObject((string)node["name"] ?? defaultName, true);
            if (node["active"] != null) go.SetActiveRaw((bool)node["active"]);
            if (node["tag"] != null) go.tag = (string)node["tag"];
            if (node["layer"] != null) go.layer = (int)node["layer"];
            if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
            foreach (JObject c in comps)
            {
                var typeName = (string)c["type"];
                var type = UnityJson.FindType(typeName) ?? UnityJson.FindType("UnityEngine." + typeName);
                if (type == null) { Debug.LogError("Resources: unknown component type " + typeName); continue; }
                Component comp;
                if (typeof(Transform).IsAssignableFrom(type)) comp = go.transform;
                else
                {
                    comp = (Component)Activator.CreateInstance(type, true);
                    go.Attach(comp);
                }
                if (c["enabled"] != null && comp is Behaviour b) b.SetEnabledRaw((bool)c["enabled"]);
                if (c["data"] is JObject data) pending.Add((data, comp));
            }
            if (node["children"] is JArray children)
                foreach (JObject child in children) BuildNode(child, go.transform, pending, "GameObject");
            return go;
        }
    }

    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }
        static Store store;
        /// <summary>
        /// Prefs are kept as a JSON file under Application.persistentDataPath, unlike Unity, which
        /// uses the platform's own store, such as the registry on Windows.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store S
        {
            get
            {
                if (store != null) return store;
                try { store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : null; }
                catch (Exception e) { Debug.LogException(e); }
                return store ??= new Store();
            }
        }

        static void Set<T>(Dictionary<string, T> d, string key, T value)
        {
            S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key);
            d[key] = value;
            // Each set writes the whole file at once, unlike Unity, which holds changes in memory
            // until Save is called or the application quits.
            Save();
        }
        public static void SetInt(string key, int value) => Set(S.ints, key, value);
        public static void SetFloat(string key, float value) => Set(S.floats, key, value);
        public static void SetString(string key, string value) => Set(S.strings, key, value);
        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented));
        internal static void Reload() => store = null;
    }
}
