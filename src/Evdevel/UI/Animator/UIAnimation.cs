/*
 * Evaluates one named animation's tween nodes at a given time, channel by channel. Per channel,
 * the node covering the time gets its normalized progress, and in a gap the latest-ending started
 * node is held at progress 1. A one-shot animation that reaches Duration is evaluated at its end
 * and reports completion to its animator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evdevel.Extensions;

namespace Evdevel.UI.Animator
{
    [Serializable]
    public class UIAnimation
    {
        public string key;
        public UIAnimator animator;
        public List<TweenNode> tweenNodes = new List<TweenNode>();
        public AnimationType animationType;

        /// <summary>
        /// The greatest EndTime of any node, or 0 with none. The guard is needed because Max throws
        /// on an empty list.
        /// </summary>
        public float Duration
        {
            get
            {
                if (tweenNodes.Count <= 0)
                {
                    return 0;
                }

                return tweenNodes.Max(x => x.EndTime);
            }
        }

        public void UpdateAnimation(float animationTime)
        {
            UpdateNodes(animationTime);

            // Only OneShot animations finish here. For other types, nothing more happens once time
            // passes Duration.
            if (animationTime >= Duration)
            {
                if (animationType == AnimationType.OneShot)
                {
                    UpdateNodes(Duration);
                    animator.OnCurrentAnimationEnd();
                }
            }
        }

        private void UpdateNodes(float animationTime)
        {
            // Only channels 0 to 19 are evaluated, so nodes on other channels are never updated.
            int channelsCount = 20;

            for (int i = 0; i < channelsCount; i++)
            {
                UpdateAnimationChannel(i, animationTime);
            }
        }

        private void UpdateAnimationChannel(int channelIndex, float animationTime)
        {
            IEnumerable<TweenNode> nodes = tweenNodes.Where(x => x.channel == channelIndex);

            TweenNode activeNode = null;
            TweenNode lastNode   = null;
            var       maxEndTime = 0f;

            foreach (TweenNode node in nodes)
            {
                // A node runs from startTime up to but not including EndTime. If nodes overlap,
                // the later one in the list wins.
                if ((node.startTime <= animationTime) && node.EndTime > animationTime)
                {
                    activeNode = node;
                }

                // Keeps the started node with the greatest EndTime, earlier on ties. For example,
                // with one node ending at 1 and another starting at 2, time 1.5 holds the first at
                // 1. Nodes ending at or before 0 are never kept.
                if ((node.startTime <= animationTime) && node.EndTime > maxEndTime)
                {
                    lastNode   = node;
                    maxEndTime = node.EndTime;
                }
            }

            if (activeNode != null)
            {
                float normalized = NumericExtensions.Normalized(animationTime - activeNode.startTime, 0, activeNode.duration);
                activeNode.tween.UpdateTween(normalized, animator, activeNode);
            }
            else
            {
                if (lastNode != null)
                {
                    lastNode.tween.UpdateTween(1, animator, lastNode);
                }
            }
        }
    }
}
