/*
 * ContentSizeFitter that lets the base fitter size each axis, then clamps width and height to
 * optional maximums.
 */
using UnityEngine;
using UnityEngine.UI;

public class LimitedContentSizeFitter : ContentSizeFitter{
          [Header("Width")]
          [SerializeField] private bool useMaxWidth;
          [SerializeField] private float maxWidth;

          [Header("Height")]
          [SerializeField] private bool useMaxHeight;
          [SerializeField] private float maxHeight;

          public override void SetLayoutHorizontal(){
                    base.SetLayoutHorizontal();

                    // The base fit still applies when the limit is off; only the clamp is skipped.
                    if (!useMaxWidth) return;

                    RectTransform rectTransform = transform as RectTransform;

                    if (!rectTransform) return;

                    Vector2 rectSize = rectTransform.sizeDelta;

                    // Example: a fitted width of 500 with maxWidth 300 becomes 300, 200 stays 200,
                    // and a negative width becomes 0.
                    rectSize.x = Mathf.Clamp(rectSize.x, 0, maxWidth);

                    rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectSize.x);
          }

          public override void SetLayoutVertical(){
                    base.SetLayoutVertical();

                    if (!useMaxHeight) return;

                    RectTransform rectTransform = transform as RectTransform;

                    // Non-UI transforms cast to null, and the clamp is skipped for them.
                    if (!rectTransform) return;

                    Vector2 rectSize = rectTransform.sizeDelta;

                    rectSize.y = Mathf.Clamp(rectSize.y, 0, maxHeight);

                    rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectSize.y);
          }
}
