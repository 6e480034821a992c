/*
 * Interpolates a bound RectTransform's sizeDelta from startSize to endSize by progress. With
 * fixedStart false, nothing is changed.
 */
using UnityEngine;

namespace Evdevel.UI.Animator
{
    public class RectSizeTween : ITween
    {
        public bool    fixedStart = true;
        public Vector2 startSize;
        public Vector2 endSize;
        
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

            if (fixedStart)
            {
                // sizeDelta equals the visible size only when the anchors meet at one point. For
                // example, (100,50) to (200,50) at progress 0.5 gives (150,50).
                rectTransform.sizeDelta = Vector3.Lerp(startSize, endSize, time);
            }
        }
    }
}
