/*
 * Ignores progress and, on each update, puts a bound RectTransform at the pointer position, so the
 * element follows the cursor while the node runs.
 */
using System;
using UnityEngine;

namespace Evdevel.UI.Animator
{
    [Serializable]
    public class MousePositionTween : ITween
    {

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
                // Input.mousePosition is in screen pixels.
                binding.bindObject.rectTransform.position = Input.mousePosition;
            }
        }
    }
}
