/*
 * Blends a bound Graphic's color from startColor to endColor by progress. Bindings without a
 * Graphic are left untouched.
 */
using System;
using UnityEngine;

namespace Evdevel.UI.Animator
{
    [Serializable]
    public class ColorTween : ITween
    {
        public  Color  startColor;
        public  Color  endColor;
        
        public string bindingKey;
        
        public string BindingKey
        {
            get => bindingKey;
            set => bindingKey = value;
        }

        public void UpdateTween(float time, UIAnimator animator, TweenNode tweenNode)
        {
            Binding binding = animator.GetBindingByKey(BindingKey);
            if (binding != null && binding.bindObject.graphic)
            {
                // Color.Lerp clamps progress to 0..1. For example, black to white at 0.5 gives
                // grey (0.5, 0.5, 0.5, 1).
                binding.bindObject.graphic.color = Color.Lerp(startColor, endColor, time);
            }
        }
    }
}
