/*
 * Interpolates a bound RectTransform's localScale on all three axes from startScale to endScale by
 * progress.
 */
using System;
using UnityEngine;

namespace Evdevel.UI.Animator
{
    [Serializable]
    public class ScaleTween : ITween
    {
        /// <summary>
        /// Both ends default to one, so an unedited tween keeps normal size. For example, one to
        /// (2,2,1) at progress 0.5 gives (1.5,1.5,1).
        /// </summary>
        public  Vector3 startScale = Vector3.one;
        public  Vector3 endScale = Vector3.one;
        
        public string bindingKey;
        
        public string BindingKey
        {
            get => bindingKey;
            set => bindingKey = value;
        }

        public void UpdateTween(float time, UIAnimator animator, TweenNode tweenNode)
        {
            Binding binding = animator.GetBindingByKey(BindingKey);
            if (binding != null && binding.bindObject.rectTransform)
            {
                binding.bindObject.rectTransform.localScale = Vector3.Lerp(startScale, endScale, time);
            }
        }
    }
}
