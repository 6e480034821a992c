/*
 * Moves a bound RectTransform's anchoredPosition from startPosition to endPosition, with the curve
 * reshaping the progress passed in. It does nothing when the key finds no binding or no
 * RectTransform.
 */
using System;
using UnityEngine;

namespace Evdevel.UI.Animator
{
    [Serializable]
    public class AnchoredPositionViaCurve : ITween
    {
        [SerializeField] private Vector2 startPosition;
        [SerializeField] private Vector2 endPosition;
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

            // Vector2.Lerp clamps the curve value to 0..1, so curve overshoot stops at the end
            // points. For example, start (0,0), end (100,0) and a curve value of 0.5 give (50,0).
            Vector2 value = Vector2.Lerp(startPosition, endPosition, curve.Evaluate(time));
            rectTransform.anchoredPosition = value;
        }
    }
}
