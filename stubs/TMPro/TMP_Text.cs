// Stand-in for TextMesh Pro (TMPro) text components, written for this project's scripts: holds text and settings, no rendering.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1 }

    public enum HorizontalAlignmentOptions { Left = 0x1, Center = 0x2, Right = 0x4 }
    public enum VerticalAlignmentOptions { Middle = 0x200 }

    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public bool isVisible;
        public int vertexIndex;
        public int materialReferenceIndex;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public Vector3[] vertices;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private const float CharWidth = 0.5f, LineHeight = 1.2f;

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected FontStyles m_fontStyle;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected HorizontalAlignmentOptions m_HorizontalAlignment = HorizontalAlignmentOptions.Left;
        [SerializeField] protected VerticalAlignmentOptions m_VerticalAlignment;

        private Material fontMaterialInstance;
        private TMP_TextInfo info;
        private bool dirty = true;

        public event Action<TMP_TextInfo> OnPreRenderText;

        public virtual string text
        {
            get => m_text;
            set
            {
                m_text = value ?? string.Empty;
                dirty = true;
                SetVerticesDirty();
            }
        }

        public TMP_FontAsset font { get => m_fontAsset; set { m_fontAsset = value; dirty = true; } }
        public FontStyles fontStyle { get => m_fontStyle; set { m_fontStyle = value; dirty = true; } }
        public float fontSize { get => m_fontSize; set { m_fontSize = value; dirty = true; } }
        public float fontSizeMin { get => m_fontSizeMin; set { m_fontSizeMin = value; dirty = true; } }
        public float fontSizeMax { get => m_fontSizeMax; set { m_fontSizeMax = value; dirty = true; } }
        public bool enableAutoSizing { get => m_enableAutoSizing; set { m_enableAutoSizing = value; dirty = true; } }
        /// <summary>
        /// Alignment is only stored here: the stub's layout always starts each line at x 0, whereas
        /// TextMesh Pro moves the characters to match it.
        /// </summary>
        public HorizontalAlignmentOptions horizontalAlignment { get => m_HorizontalAlignment; set => m_HorizontalAlignment = value; }
        public VerticalAlignmentOptions verticalAlignment { get => m_VerticalAlignment; set => m_VerticalAlignment = value; }

        public Material fontSharedMaterial
        {
            get => m_sharedMaterial;
            set
            {
                m_sharedMaterial = value;
                fontMaterialInstance = null;
            }
        }

        public Material fontMaterial
        {
            get
            {
                if (fontMaterialInstance == null && m_sharedMaterial != null) fontMaterialInstance = new Material(m_sharedMaterial);
                return fontMaterialInstance;
            }
            set
            {
                fontMaterialInstance = value;
                m_sharedMaterial = value;
            }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (dirty || info == null) ForceMeshUpdate();
                return info;
            }
        }

        public float preferredWidth => Measure(m_enableAutoSizing ? m_fontSizeMax : m_fontSize).x;
        public float preferredHeight => Measure(m_enableAutoSizing ? m_fontSizeMax : m_fontSize).y;

        /// <summary>
        /// Every character takes a fixed cell fontSize × 0.5 wide and fontSize × 1.2 high, with no
        /// wrapping, so at size 36 the third character on a line spans x 36 to 54; TextMesh Pro
        /// places glyphs by the font's metrics and wraps them to the rect.
        /// </summary>
        public void ForceMeshUpdate()
        {
            dirty = false;
            if (m_enableAutoSizing) m_fontSize = FitFontSize();
            string shown = Displayed();
            int visible = 0;
            foreach (char c in shown)
                if (!char.IsWhiteSpace(c)) visible++;
            var vertices = new Vector3[visible * 4];
            var chars = new TMP_CharacterInfo[shown.Length];
            int line = 0, column = 0, v = 0;
            float w = m_fontSize * CharWidth, h = m_fontSize * LineHeight;
            for (int i = 0; i < shown.Length; i++)
            {
                char c = shown[i];
                bool isVisible = !char.IsWhiteSpace(c);
                chars[i] = new TMP_CharacterInfo { character = c, index = i, isVisible = isVisible, vertexIndex = isVisible ? v : 0 };
                if (isVisible)
                {
                    float x = column * w, y = -line * h;
                    vertices[v++] = new Vector3(x, y - h, 0);
                    vertices[v++] = new Vector3(x, y, 0);
                    vertices[v++] = new Vector3(x + w, y, 0);
                    vertices[v++] = new Vector3(x + w, y - h, 0);
                }
                if (c == '\n')
                {
                    line++;
                    column = 0;
                }
                else column++;
            }
            var mesh = new Mesh();
            mesh.vertices = vertices;
            info = new TMP_TextInfo
            {
                characterCount = shown.Length,
                characterInfo = chars,
                meshInfo = new[] { new TMP_MeshInfo { mesh = mesh, vertices = (Vector3[])vertices.Clone() } }
            };
            OnPreRenderText?.Invoke(info);
        }

        /// <summary>
        /// Only swaps the stored mesh, whereas TextMesh Pro also hands the mesh to the canvas
        /// renderer.
        /// </summary>
        public void UpdateGeometry(Mesh mesh, int index)
        {
            if (info != null && index >= 0 && index < info.meshInfo.Length) info.meshInfo[index].mesh = mesh;
        }

        /// <summary>
        /// Anything from a '&lt;' to the next '&gt;' is dropped, whether or not it is a known tag;
        /// TextMesh Pro leaves text that is not a valid tag visible.
        /// </summary>
        private string Displayed()
        {
            if (!m_isRichText || m_text.IndexOf('<') < 0) return m_text;
            var sb = new StringBuilder(m_text.Length);
            for (int i = 0; i < m_text.Length; i++)
            {
                int close = m_text[i] == '<' ? m_text.IndexOf('>', i) : -1;
                if (close > i) i = close;
                else sb.Append(m_text[i]);
            }
            return sb.ToString();
        }

        private Vector2 Measure(float size)
        {
            var lines = Displayed().Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = Math.Max(longest, l.Length);
            return new Vector2(longest * size * CharWidth, Displayed().Length == 0 ? 0 : lines.Length * size * LineHeight);
        }

        private float FitFontSize()
        {
            var rt = rectTransform;
            if (rt == null) return m_fontSizeMax;
            var rect = rt.rect;
            if (rect.width <= 0 || rect.height <= 0) return m_fontSizeMax;
            var unit = Measure(1f);
            float size = m_fontSizeMax;
            if (unit.x > 0) size = Math.Min(size, rect.width / unit.x);
            if (unit.y > 0) size = Math.Min(size, rect.height / unit.y);
            return Math.Max(m_fontSizeMin, size);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
