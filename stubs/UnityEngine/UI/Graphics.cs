// Stand-in for the Unity engine's UI graphics (UnityEngine.UI: Graphic, Image, Text, raycaster, scaler…), written for this project's scripts.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Graphic, image, text, raycaster and canvas scaler components that hold their serialized
    /// values. Unlike Unity's, they never rebuild meshes or materials, so the dirty methods are
    /// empty.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = new Color(1f, 1f, 1f, 1f);
        [SerializeField] private bool m_RaycastTarget = true;
        [SerializeField] protected Material m_Material;

        public virtual Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material; set { m_Material = value; SetMaterialDirty(); } }
        public RectTransform rectTransform => transform as RectTransform;

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.blocksRaycasts) return false;
            return true;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_PreserveAspect;

        public Sprite sprite { get => m_Sprite; set { m_Sprite = value; SetAllDirty(); } }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public float alphaHitTestMinimumThreshold { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        public Texture texture { get => m_Texture; set { m_Texture = value; SetMaterialDirty(); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text { get => m_Text; set { m_Text = value ?? string.Empty; SetVerticesDirty(); } }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }

        public bool ignoreReversedGraphics = true;
        public BlockingObjects blockingObjects = BlockingObjects.None;
        [SerializeField] private LayerMask m_BlockingMask;
        public LayerMask blockingMask { get => m_BlockingMask; set => m_BlockingMask = value; }

        private Canvas m_Canvas;
        private Canvas canvas => m_Canvas != null ? m_Canvas : (m_Canvas = GetComponent<Canvas>());

        /// <summary>
        /// Unity returns the canvas's camera for camera-space and world-space canvases, but this
        /// stub always returns null, treating every canvas as screen-space overlay.
        /// </summary>
        public override Camera eventCamera => null;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            if (c == null) return;
            var cam = eventCamera;
            var graphics = GetComponentsInChildren<Graphic>();
            var hits = new List<RaycastResult>();
            for (int i = 0; i < graphics.Length; i++)
            {
                var g = graphics[i];
                if (!g.raycastTarget || g.rectTransform == null) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
                if (!g.Raycast(eventData.position, cam)) continue;
                hits.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, depth = i, sortingOrder = c.sortingOrder,
                    screenPosition = eventData.position, worldPosition = g.transform.position
                });
            }
            // Depth here is the index in GetComponentsInChildren, so graphics later in the
            // hierarchy sort first. Unity uses canvas render depth and also applies
            // blockingObjects, blockingMask and ignoreReversedGraphics, which this stub ignores.
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            resultAppendList.AddRange(hits);
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] private ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] private float m_MatchWidthOrHeight;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set { m_UiScaleMode = value; Handle(); } }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set { m_ReferenceResolution = value; Handle(); } }
        public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set { m_ScreenMatchMode = value; Handle(); } }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set { m_MatchWidthOrHeight = value; Handle(); } }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set { m_ReferencePixelsPerUnit = value; Handle(); } }

        protected override void OnEnable() { base.OnEnable(); Handle(); }
        protected virtual void Update() => Handle();

        protected virtual void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            // ConstantPhysicalSize gets the plain scale factor here, whereas Unity derives it from
            // the screen's DPI.
            float factor = m_ScaleFactor;
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0f && m_ReferenceResolution.y > 0f)
            {
                float w = Screen.width / m_ReferenceResolution.x, h = Screen.height / m_ReferenceResolution.y;
                factor = m_ScreenMatchMode switch
                {
                    ScreenMatchMode.Expand => Mathf.Min(w, h),
                    ScreenMatchMode.Shrink => Mathf.Max(w, h),
                    _ => Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(w, 2f), Mathf.Log(h, 2f), m_MatchWidthOrHeight)),
                };
            }
            canvas.scaleFactor = factor;
            canvas.referencePixelsPerUnit = m_ReferencePixelsPerUnit;
        }
    }
}
