/*
 * Writes the curve's value at the current progress into a named float property of the bound
 * Graphic's material, so a shader parameter follows the animation.
 */
using System;
using UnityEngine;

namespace Evdevel.UI.Animator
{
    [Serializable]
    public class ImageMaterialFloatViaCurveTween : ITween
    {
        public AnimationCurve curve = AnimationCurve.Linear(0, 0, 10, 10);
        public string       propertyName;
        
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
                // The default curve, a line through (0,0) and (10,10), passes progress through
                // unchanged, so 0.3 writes 0.3.
                binding.bindObject.graphic.material.SetFloat(propertyName, curve.Evaluate(time));
            }
        }
    }
}
