/*
 * Fades a bound CanvasGroup's alpha linearly from startAlpha to endAlpha. Bindings with no
 * CanvasGroup are skipped.
 */
using System;
using UnityEngine;

namespace Evdevel.UI.Animator
{
    [Serializable]
    public class FadeTween : ITween
    {
        public  float  startAlpha;
        public  float  endAlpha;
        
        public string bindingKey;
        
        public string BindingKey
        {
            get => bindingKey;
            set => bindingKey = value;
        }

        public void UpdateTween(float time, UIAnimator animator, TweenNode tweenNode)
        {
            Binding binding = animator.GetBindingByKey(BindingKey);
            if (binding != null && binding.bindObject.canvasGroup)
            {
                // Mathf.Lerp clamps progress to 0..1. With startAlpha 1 and endAlpha 0, progress
                // 0.25 gives alpha 0.75.
                binding.bindObject.canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, time);
            }
        }
    }
}
