/*
 * A node with no content: it completes as soon as it transitions in and calls onEnd at once when
 * leaving, so no transition waits on it.
 */
using System;

namespace TrustYourDoctor.Core.ALS
{
    public class EmtpyNode : Node
    {
        public override void BeginTransitionIn()
        {
            base.BeginTransitionIn();
            OnComplete();
        }

        public override void BeginTransitionOut(bool immediate, Action onEnd)
        {
            base.BeginTransitionOut(immediate, onEnd);
            onEnd?.Invoke();
        }
    }
}
