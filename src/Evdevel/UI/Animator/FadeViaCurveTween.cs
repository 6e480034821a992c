/*
 * Sets a bound CanvasGroup's alpha directly to the curve's value at the current progress, with no
 * separate start or end values.
 */
using UnityEngine;

namespace Evdevel.UI.Animator
{
    public class FadeViaCurveTween : ITween
    {
        /// <summary>
        /// The default line through (0,0) and (10,10) returns its input, so progress 0.4 gives
        /// alpha 0.4.
        /// </summary>
        public AnimationCurve curve = AnimationCurve.Linear(0, 0, 10, 10);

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
                binding.bindObject.canvasGroup.alpha = curve.Evaluate(time);
            }
        }
    }
}
