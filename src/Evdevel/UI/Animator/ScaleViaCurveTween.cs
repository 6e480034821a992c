/*
 * Scales a bound RectTransform on x and y between startScale and endScale, with the curve
 * reshaping progress before the blend.
 */
using System;
using UnityEngine;

namespace Evdevel.UI.Animator
{
    [Serializable]
    public class ScaleViaCurveTween : ITween
    {
        [SerializeField] private Vector2 startScale;
        [SerializeField] private Vector2 endScale;
        [SerializeField] private AnimationCurve curve = new();
        
        public string bindingKey;
        
        public string BindingKey
        {
            get => bindingKey;
            set => bindingKey = value;
        }

        public void UpdateTween(float time, UIAnimator animator, TweenNode tweenNode)
        {
            RectTransform rectTransform = null;
            Binding       binding       = animator.GetBindingByKey(BindingKey);
            if (binding != null && binding.bindObject.rectTransform)
            {
                rectTransform = binding.bindObject.rectTransform;
            }

            if (rectTransform == null)
            {
                return;
            }

            // Vector2.Lerp clamps the curve value to 0..1, so overshoot stops at the ends. A curve
            // value of 0.5 with start (1,1) and end (2,2) yields (1.5,1.5).
            Vector2 value = Vector2.Lerp(startScale, endScale, curve.Evaluate(time));
            // Only x and y are animated; the current z scale is kept.
            rectTransform.localScale = new Vector3(value.x, value.y, rectTransform.localScale.z);
        }
    }
}
