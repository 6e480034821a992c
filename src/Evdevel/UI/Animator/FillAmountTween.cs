/*
 * Fills or empties a bound Image's fillAmount in step with progress.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Evdevel.UI.Animator
{
    [Serializable]
    public class FillAmountTween : ITween
    {
        public bool  isOn;
        
        public string bindingKey;
        
        public string BindingKey
        {
            get => bindingKey;
            set => bindingKey = value;
        }

        public void UpdateTween(float time, UIAnimator animator, TweenNode tweenNode)
        {
            // The as-cast yields null when the binding is missing or its Graphic is not an Image,
            // so only Images are changed.
            var image = (animator.GetBindingByKey(BindingKey)?.bindObject.graphic) as Image;
            if (image != null)
            {
                // When isOn is set the image fills as progress grows. Otherwise it empties, so
                // progress 0.25 gives 0.75.
                var result = isOn ? time : 1 - time;
                image.fillAmount = result;
            }
        }
    }
}
