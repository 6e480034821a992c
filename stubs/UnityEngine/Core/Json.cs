// Stand-in for the Unity engine's JSON serializer (UnityEngine.JsonUtility), written for this project's scripts on Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, UnityJson.Settings(obj.GetType(), false, prettyPrint));
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = SerializedFields.NewInstance(type);
            JsonConvert.PopulateObject(json, obj, UnityJson.Settings(type, false, false));
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, UnityJson.Settings(objectToOverwrite.GetType(), false, false));
        }
    }

    static class UnityJson
    {
        static readonly Dictionary<(Type, bool), UnityContractResolver> resolvers = new Dictionary<(Type, bool), UnityContractResolver>();
        internal static readonly TypeBinder Binder = new TypeBinder();

        internal static JsonSerializerSettings Settings(Type root, bool assetMode, bool pretty)
        {
            if (!resolvers.TryGetValue((root, assetMode), out var r)) resolvers[(root, assetMode)] = r = new UnityContractResolver(root, assetMode);
            return new JsonSerializerSettings
            {
                ContractResolver = r,
                SerializationBinder = Binder,
                MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                DateParseHandling = DateParseHandling.None,
                Formatting = pretty ? Formatting.Indented : Formatting.None,
            };
        }

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var t = Type.GetType(name);
            if (t != null) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                if ((t = asm.GetType(name)) != null) return t;
            return null;
        }

        internal sealed class TypeBinder : ISerializationBinder
        {
            public Type BindToType(string assemblyName, string typeName) => FindType(typeName) ?? throw new JsonSerializationException("Unknown type " + typeName);
            public void BindToName(Type serializedType, out string assemblyName, out string typeName) { assemblyName = null; typeName = serializedType.FullName; }
        }
    }

    sealed class UnityContractResolver : DefaultContractResolver
    {
        readonly Type root;
        readonly bool assetMode;
        public UnityContractResolver(Type root, bool assetMode) { this.root = root; this.assetMode = assetMode; IgnoreSerializableInterface = true; }

        protected override JsonContract CreateContract(Type t)
        {
            // An array, list, string, enum or primitive passed at the root keeps Newtonsoft's
            // default contract and comes out as a bare JSON value, unlike Unity's JsonUtility,
            // which supports only plain objects at the root.
            bool plainRoot = t == root && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && SerializedFields.ElementType(t) == null;
            if (plainRoot || SerializedFields.IsComposite(t)) return CreateObjectContract(t);
            return base.CreateContract(t);
        }

        protected override JsonObjectContract CreateObjectContract(Type t)
        {
            var c = base.CreateObjectContract(t);
            if (!t.IsAbstract && !t.IsInterface && c.DefaultCreator == null) c.DefaultCreator = () => SerializedFields.NewInstance(t);
            c.DefaultCreatorNonPublic = false;
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(t))
            {
                c.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                c.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
            }
            return c;
        }

        protected override List<MemberInfo> GetSerializableMembers(Type t)
        {
            var members = SerializedFields.Get(t, t == root).Cast<MemberInfo>().ToList();
            if (assetMode && typeof(Component).IsAssignableFrom(t))
                members.AddRange(t.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0 && p.DeclaringType.Assembly == typeof(Object).Assembly
                                && p.DeclaringType != typeof(Object) && p.DeclaringType != typeof(Component)));
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            p.Readable = true;
            p.Writable = true;
            var type = p.PropertyType;
            var elem = SerializedFields.ElementType(type);
            bool isRef = typeof(Object).IsAssignableFrom(type), elemRef = elem != null && typeof(Object).IsAssignableFrom(elem);
            if (isRef || elemRef)
            {
                // Outside asset mode, fields holding engine objects are left out entirely, unlike
                // Unity's JsonUtility, which writes such references as instance IDs.
                if (!assetMode) p.Ignored = true;
                else if (isRef) p.Converter = ObjectRefConverter.Instance;
                else p.ItemConverter = ObjectRefConverter.Instance;
            }
            if (type == typeof(string) || elem != null && !type.IsInterface) p.ValueProvider = new NonNullValues(p.ValueProvider, type);
            if (member is FieldInfo f && SerializedFields.IsSerializeReference(f))
            {
                if (elem != null) p.ItemTypeNameHandling = TypeNameHandling.Objects;
                else p.TypeNameHandling = TypeNameHandling.Objects;
            }
            return p;
        }
    }

    // the engine writes null strings and collections as empty ones
    sealed class NonNullValues : IValueProvider
    {
        readonly IValueProvider inner;
        readonly Type type;
        public NonNullValues(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
        public void SetValue(object target, object value) => inner.SetValue(target, value);
        public object GetValue(object target) => inner.GetValue(target) ?? (type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
    }

    // Reads {"ref": "<resource path>"} or {"ref": "#<child path>"} (an object of the prefab being built) in resource data.
    sealed class ObjectRefConverter : JsonConverter
    {
        internal static readonly ObjectRefConverter Instance = new ObjectRefConverter();
        [ThreadStatic] internal static GameObject currentPrefab;

        public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
        public override bool CanWrite => false;
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteNull();

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            if (token.Type == JTokenType.String) return Resolve((string)token, objectType);
            if (token is JObject o && o["ref"] != null) return Resolve((string)o["ref"], objectType);
            return null;
        }

        static Object Resolve(string path, Type type)
        {
            if (path.StartsWith("#"))
            {
                if (currentPrefab == null) return null;
                var t = currentPrefab.transform.Find(path.TrimStart('#'));
                if (t == null) return null;
                if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
                return t.gameObject.GetComponent(type);
            }
            return Resources.Load(path, type);
        }
    }
}
