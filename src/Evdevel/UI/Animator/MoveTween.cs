/*
 * Moves a bound RectTransform toward endPosition, in anchored or world space as the
 * anchoredPosition flag chooses, for both reading and writing. With fixedStart it interpolates
 * from startPosition by progress. Otherwise it starts from the element's current spot and picks a
 * speed each frame that would cover the remaining distance in the node's remaining time.
 */
using System;
using UnityEngine;

namespace Evdevel.UI.Animator
{
    [Serializable]
    public class MoveTween : ITween
    {
        public bool    fixedStart = true;
        public Vector2 startPosition;
        public Vector2 endPosition;
        public bool    anchoredPosition;
        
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

            Vector2 value;

            if (fixedStart)
            {
                // The Vector2 fields go through Vector3.Lerp with z at 0. Progress is clamped to
                // 0..1.
                value = Vector3.Lerp(startPosition, endPosition, time);
            }
            else
            {
                var cur = anchoredPosition ? rectTransform.anchoredPosition : (Vector2)rectTransform.position;
                
                var length = (cur - endPosition).magnitude;
                var remainingTime = (1 - time) * tweenNode.duration;
                // For example, 100 units left, progress 0.5 and a 2 second node leave 1 second,
                // giving 100 units per second.
                var speed  = length / remainingTime;
                
                // MoveTowards never passes endPosition. At 100 units per second and a deltaTime of
                // 0.02, it moves 2 units.
                value = Vector2.MoveTowards(cur, endPosition, speed * Time.deltaTime);
            }

            if (anchoredPosition)
            {
                rectTransform.anchoredPosition = value;
            }
            else
            {
                rectTransform.position = value;
            }
        }
    }
}
