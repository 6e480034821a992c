/*
 * Shows a pulsing tip text at one of nine viewport positions chosen by the context's TextAnchor,
 * with matching horizontal alignment. The position is pushed toward that edge or corner, stopping
 * Padding short of it. The scale tween loops until the object is destroyed.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI
{
    public class HelperTextWidget : Widget
    {
        private const float Padding = 20;
        private const float sizeGrow = 1.2f;
        
        [SerializeField]
        private TextMeshProUGUI helperText;

        public class Context
        {
            public string tipText;
            public TextAnchor textPosition = TextAnchor.LowerCenter;
            /// <summary>
            /// Gap kept between the text rect and the viewport edge on each axis the anchor pushes
            /// toward.
            /// </summary>
            public float Padding = HelperTextWidget.Padding;
        }

        protected override void OnContextSet()
        {
            // Any context other than Context is rejected with an exception.
            if(ContextObject is not Context context)
                throw new System.Exception("Wrong context type");
            
            var parentRect = helperText.rectTransform;

            // Each anchor maps to a direction whose components are -1, 0 or 1; anything outside
            // the nine anchors falls back to the centre.
            var position = context.textPosition switch
            {
                TextAnchor.UpperLeft => new Vector2(-1f, 1f),
                TextAnchor.UpperCenter => Vector2.up,
                TextAnchor.UpperRight => Vector2.one,
                TextAnchor.MiddleLeft => Vector2.left,
                TextAnchor.MiddleCenter => Vector2.zero,
                TextAnchor.MiddleRight => Vector2.right,
                TextAnchor.LowerLeft => -Vector2.one,
                TextAnchor.LowerCenter => Vector2.down,
                TextAnchor.LowerRight => new Vector2(1f, -1f),
                _ => Vector2.zero
            };
            
            var size = GameModulesHandler.GlobalModules.GetModule<UIModule>().ViewportSizeDelta * 0.5f;
            // Example: viewport 1920x1080, text 400x100, Padding 20, LowerCenter gives (0, -1) *
            // (960 - 200 - 20, 540 - 50 - 20) = (0, -470).
            parentRect.anchoredPosition = position * (size - parentRect.rect.size * 0.5f - Vector2.one * context.Padding);
            helperText.verticalAlignment = VerticalAlignmentOptions.Middle;

            helperText.horizontalAlignment = context.textPosition switch
            {
                TextAnchor.UpperLeft or TextAnchor.MiddleLeft or TextAnchor.LowerLeft => HorizontalAlignmentOptions.Left,
                TextAnchor.UpperCenter or TextAnchor.MiddleCenter or TextAnchor.LowerCenter => HorizontalAlignmentOptions.Center,
                TextAnchor.UpperRight or TextAnchor.MiddleRight or TextAnchor.LowerRight => HorizontalAlignmentOptions.Right,
                _ => HorizontalAlignmentOptions.Center
            };

            helperText.text = context.tipText;
            // Scales up to 1.2 over 0.7 seconds and back again, looping forever.
            helperText.transform.DOScale(sizeGrow, 0.7f).SetLoops(-1, LoopType.Yoyo);
        }

        private void OnDestroy()
        {
            helperText.transform?.DOKill();
        }
    }
}
