/*
 * Ignores progress and, on each update, moves a bound RectTransform to the given index among its
 * siblings. This changes UI draw order, since later siblings draw over earlier ones.
 */
using System;
using UnityEngine;

namespace Evdevel.UI.Animator
{
    [Serializable]
    public class SiblingIndexTween : ITween
    {
        public int    siblingIndex;
        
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
                binding.bindObject.rectTransform.SetSiblingIndex(siblingIndex);
            }
        }
    }
}
