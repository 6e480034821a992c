/*
 * Turns a bound RectTransform about z by interpolating an angle in degrees from startRotation to
 * endRotation.
 */
using UnityEngine;

namespace Evdevel.UI.Animator
{
    public class RotateTween : ITween
    {
        public           string bindingKey;
        public           float  startRotation;
        public           float  endRotation;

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

            var startVector3 = new Vector3(0f, 0f, startRotation);
            var endVector3   = new Vector3(0f, 0f, endRotation);

            // Angles are blended as plain numbers. So 0 to 350 turns the long way, reaching 175 at
            // progress 0.5, instead of going -10 degrees; 0 to 90 at 0.5 gives 45.
            var lerpVector3 = Vector3.Lerp(startVector3, endVector3, time);
            // This sets world rotation with x and y at 0, so any parent rotation is overridden,
            // not added to.
            rectTransform.rotation = Quaternion.Euler(lerpVector3);
        }
    }
}
