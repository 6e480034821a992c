// Stand-in for the Unity engine's textures, materials, sprites, renderers and lights (UnityEngine), written for this project's scripts.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] protected int m_Width, m_Height;
        public virtual int width => m_Width;
        public virtual int height => m_Height;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
    }

    public class RenderTexture : Texture
    {
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
        /// <summary>
        /// Any name gives a new shader here, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        Dictionary<int, object> props = new Dictionary<int, object>();
        HashSet<string> keywords = new HashSet<string>();
        public Shader shader { get; set; }
        Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
            keywords.UnionWith(source.keywords);
        }
        static readonly int ColorId = Shader.PropertyToID("_Color"), MainTexId = Shader.PropertyToID("_MainTex");
        public Color color { get => GetColor(ColorId); set => SetColor(ColorId, value); }
        public Texture mainTexture { get => Get<Texture>(MainTexId, null); set => SetTexture(MainTexId, value); }
        T Get<T>(int id, T fallback) => props.TryGetValue(id, out var v) && v is T t ? t : fallback;
        public void SetFloat(string name, float value) => props[Shader.PropertyToID(name)] = value;
        public void SetFloat(int id, float value) => props[id] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => Get(id, 0f);
        public void SetColor(string name, Color value) => props[Shader.PropertyToID(name)] = value;
        public void SetColor(int id, Color value) => props[id] = value;
        public Color GetColor(int id) => props.TryGetValue(id, out var v) ? v is Color c ? c : v is Vector4 w ? (Color)w : default : id == ColorId ? Color.white : default;
        public void SetVector(int id, Vector4 value) => props[id] = value;
        public Vector4 GetVector(int id) => props.TryGetValue(id, out var v) ? v is Vector4 w ? w : v is Color c ? (Vector4)c : default : default;
        public void SetTexture(string name, Texture value) => props[Shader.PropertyToID(name)] = value;
        public void SetTexture(int id, Texture value) => props[id] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;
        [SerializeField] float m_PixelsPerUnit = 100f;
        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Bounds bounds => new Bounds(new Vector3((m_Rect.width / 2f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height / 2f - m_Pivot.y) / m_PixelsPerUnit, 0f), new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_PixelsPerUnit = pixelsPerUnit };
    }

    public class Renderer : Component
    {
        Material[] shared = Array.Empty<Material>();
        bool instanced;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        /// <summary>
        /// A plain renderer gets an empty box at its position here, not the world bounds of its
        /// mesh as in Unity.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform ? transform.position : Vector3.zero, Vector3.zero);
        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set { shared = new[] { value }; instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = (Material[])(value ?? Array.Empty<Material>()).Clone(); instanced = false; } }
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    for (int i = 0; i < shared.Length; i++) if (shared[i] != null) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                    instanced = true;
                }
                return (Material[])shared.Clone();
            }
        }
        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
        }
        public void SetMaterials(List<Material> materials) => sharedMaterials = materials.ToArray();
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public override Bounds bounds
        {
            get
            {
                if (!sprite || !transform) return base.bounds;
                var b = sprite.bounds;
                var s = transform.lossyScale;
                // Only the world scale's size is used, ignoring rotation, so a rotated sprite gets
                // a smaller box than Unity's world-aligned bounds.
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))));
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }
}
