/*
 * Resizes a TextMeshPro label's RectTransform along a chosen axis to match the text's preferred
 * size, and optionally along the other axis as well. The size found in Awake is the minimum on
 * each axis, and the serialized maximums cap growth. The text is also switched to auto-sizing, so
 * text still too large after the cap shrinks. The fit runs every frame while autoUpdate is on, and
 * UpdateSize can also be called directly.
 */
using UnityEngine;
using TMPro;

public class TmpSizeFitter : MonoBehaviour
{
    [SerializeField] private bool autoUpdate = true;
    [SerializeField] private TextMeshProUGUI textComponent;
    [SerializeField] private float maxSize;
    [SerializeField] private RectTransform.Axis axis;
    [SerializeField, Space(10)] private bool allowSecordaryAxisResizing;
    [SerializeField] private float secondaryAxisMaxSize;

    private float minSize;
    private float secondaryAxisMinSize;
    /// <summary>
    /// -999 matches no real preferred size, so the first UpdateSize always writes the rect.
    /// </summary>
    private float mainAxisPreferredSize = -999;
    private float secondaryAxisPreferredSize = -999;

    private RectTransform rt;

    private void Awake()
    {
        if (textComponent == null)
        {
            textComponent = GetComponent<TextMeshProUGUI>();
        }
        rt = textComponent.transform as RectTransform;
        
        // The minimums are whatever rect size the label has at Awake. For example, a 120-wide
        // horizontal label never shrinks below 120.
        minSize = RectSize;
        secondaryAxisMinSize = SecondarySize;

        if (!textComponent.enableAutoSizing)
        {
            float commonMaxSize = textComponent.fontSize;
            // The font range runs from the current size down to a tenth of it, e.g. 36 allows 3.6
            // to 36.
            float commonMinSize = commonMaxSize * 0.1f;
            textComponent.fontSizeMax = commonMaxSize;
            textComponent.fontSizeMin = commonMinSize;
            textComponent.enableAutoSizing = true;
        }
    }

    private void Start()
    {
        if(enabled)
            Update(); //Try to fix a bug with lazy updates
    }

    private void Update()
    {
        if(!autoUpdate)
            return;
        UpdateSize();
    }

    private float RectSize
    {
        get
        {
            if (axis == RectTransform.Axis.Vertical)
                return rt.sizeDelta.y;
            return rt.sizeDelta.x;
        }
        // Only the main-axis component is replaced; the other axis keeps its current value.
        set => rt.sizeDelta = axis == RectTransform.Axis.Horizontal ? new Vector2(value, rt.sizeDelta.y) : new Vector2(rt.sizeDelta.x, value);
    }

    private float SecondarySize
    {
        get
        {
            if (axis == RectTransform.Axis.Vertical)
                return rt.sizeDelta.x;
            return rt.sizeDelta.y;
        }
        set => rt.sizeDelta = axis == RectTransform.Axis.Horizontal ? new Vector2(rt.sizeDelta.x, value) : new Vector2(value, rt.sizeDelta.y);
    }

    private float GetPreferredTextRectSize() => axis == RectTransform.Axis.Vertical ? textComponent.preferredHeight : textComponent.preferredWidth;
    private float GetSecondaryTextRectSize() => axis == RectTransform.Axis.Vertical ? textComponent.preferredWidth : textComponent.preferredHeight;

    public void UpdateSize()
    {
        var preferredSize = GetPreferredTextRectSize();
        // The rect is rewritten only when the preferred size changes. For example, preferred 300
        // with minimum 120 and maximum 250 sets 250.
        if(preferredSize != mainAxisPreferredSize)
        {
            mainAxisPreferredSize = preferredSize;
            RectSize = Mathf.Clamp(preferredSize, minSize, maxSize);
        }

        if (allowSecordaryAxisResizing)
        {
            preferredSize = GetSecondaryTextRectSize();
            if(preferredSize != secondaryAxisPreferredSize)
            {
                secondaryAxisPreferredSize = preferredSize;
                SecondarySize = Mathf.Clamp(preferredSize, secondaryAxisMinSize, secondaryAxisMaxSize);
            }
        }
    }
}
