// Stand-in for the Unity engine's UI layout components (UnityEngine.UI: layout groups, ContentSizeFitter, LayoutRebuilder), written for this project's scripts.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// These layout components keep padding and spacing but arrange nothing. Unlike Unity's, the
    /// fitters resize nothing and MarkLayoutForRebuild ignores its argument.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            foreach (var fitter in layoutRoot.GetComponentsInChildren<ContentSizeFitter>())
                if (fitter.isActiveAndEnabled) fitter.SetLayoutHorizontal();
            foreach (var fitter in layoutRoot.GetComponentsInChildren<ContentSizeFitter>())
                if (fitter.isActiveAndEnabled) fitter.SetLayoutVertical();
        }

        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
