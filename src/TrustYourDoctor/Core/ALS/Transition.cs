/*
 * Connects a root node to a target node through a trigger and carries out the move when the
 * trigger fires. Each Transition arms itself when its root starts, refreshing the trigger so a
 * condition already met fires at once, and disarms when the root begins transitioning out, so once
 * one transition leaves a node the others from that node stay quiet. Triggers are a boolean
 * variable matching a flag, a float comparison, or by default the root's completion.
 */
using System;
using MiteZa.Extensions;
using TrustYourDoctor.Core.Settings;

namespace TrustYourDoctor.Core.ALS
{ 
    public class Transition
    {
        private readonly Node root;
        private readonly Node target;
        private readonly TransitionTrigger trigger;
        private readonly TransitionType transitionType;
        private readonly float delay;

        private bool isActive;

        public Transition(Node root, Node target, TransitionType transitionType, TransitionTrigger trigger = null, float delay = 0)
        {
            this.root = root;
            this.target = target;
            // Without an explicit trigger the transition fires when the root node completes.
            this.trigger = trigger ?? new CompletionTransition(root);
            this.transitionType = transitionType;
            this.delay = delay;
            isActive = false;
            Initialize();
        }

        public void Dispose()
        {
            trigger.OnTransitionStart -= DoTransition;
            root.OnNodeStart -= OnRootNodeStart;
            root.OnTransitionStart -= OnTransitionBeganInRoot;
        }

        private void Initialize()
        {
            trigger.OnTransitionStart += DoTransition;
            root.OnNodeStart += OnRootNodeStart;
            root.OnTransitionStart += OnTransitionBeganInRoot;
        }

        private void OnRootNodeStart()
        {
            isActive = true;
            trigger.Refresh();
        }

        private void OnTransitionBeganInRoot()
        {
            isActive = false;
        }

        /// <summary>
        /// Trigger events are ignored unless the root is active; both MoveNow and MoveAfterEnd call
        /// root.BeginTransitionOut, which raises OnTransitionStart and disarms every transition
        /// leaving that root.
        /// </summary>
        private void DoTransition()
        {
            if (!isActive)
            {
                return;
            }

            switch (transitionType)
            {
                case TransitionType.StopAndMoveNext:
                    MoveNow(immediate: true);
                    break;
                case TransitionType.FadeoutAndMoveNext:
                    MoveNow(immediate: false);
                    break;
                case TransitionType.WaitForFadeout:
                    MoveAfterEnd();
                    break;
            }

            void MoveNow(bool immediate)
            {
                // The target's version is read first; if the target begins transitioning out
                // before its transition-in runs, its version no longer matches and the
                // transition-in is skipped.
                int cachedVersion = target.Version;

                root.BeginTransitionOut(immediate, null);
                target.SetActive();
                WaitAndBeginTransitionInTarget(cachedVersion);
            }

            // Unlike MoveNow, the target is activated first and its transition-in waits for the
            // root's onEnd callback, so it depends on the root's BeginTransitionOut override
            // calling onEnd.
            void MoveAfterEnd()
            {
                int cachedVersion = target.Version;
                target.SetActive();
                root.BeginTransitionOut(immediate: false, () =>
                {
                    WaitAndBeginTransitionInTarget(cachedVersion);
                });
            }

            void WaitAndBeginTransitionInTarget(float version)
            {
                // A delay of zero or less transitions in at once; a positive delay runs the same
                // version check later through AudioManager.instance.DoAfterTime.
                if (delay <= 0)
                {
                    if (version == target.Version)
                    {
                        target.BeginTransitionIn();
                    }
                }
                else
                {
                    AudioManager.instance.DoAfterTime(delay, delegate
                    {
                        if (version == target.Version)
                        {
                            target.BeginTransitionIn();
                        }
                    });
                }
            }
        }
    }

    public abstract class TransitionTrigger
    {
        public event Action OnTransitionStart;

        protected void FireEvent()
        {
            OnTransitionStart?.Invoke();
        }

        public abstract void Refresh();
    }

    public class BooleanTransition : TransitionTrigger
    {
        private readonly ReactiveField<bool> variable;
        private readonly bool flag;

        public BooleanTransition(ReactiveField<bool> variable, bool flag)
        {
            this.variable = variable;
            this.flag = flag;
            // Subscribed at construction, so this trigger fires on variable changes even while no
            // transition is armed; Transition filters those through its active flag.
            this.variable.onValueChanged += OnFlagChange;
        }

        private void OnFlagChange(bool argVar)
        {
            if (argVar == flag)
            {
                FireEvent();
            }
        }

        public override void Refresh()
        {
            if (variable.Value == flag)
            {
                FireEvent();
            }
        }
    }

    public class FloatTransition : TransitionTrigger
    {
        private readonly ReactiveField<float> variable;
        private readonly float targetValue;
        private readonly int comparison;

        public FloatTransition(ReactiveField<float> variable, float targetValue, TransitionEquation equation)
        {
            this.variable = variable;
            this.targetValue = targetValue;
            // The equation's integer value is matched exactly against
            // targetValue.CompareTo(fieldValue), which compares the target to the field rather
            // than the field to the target: with a target of 5 and a field of 3 the result is
            // positive, so the field being below the target is what a positive match means. An
            // equation whose value is 0 fires when the field equals the target.
            comparison = (int)equation;
            this.variable.onValueChanged += OnValueChange;
        }

        private void OnValueChange(float argValue)
        {
            Compare(argValue);
        }

        public override void Refresh()
        {
            Compare(variable.Value);
        }

        private void Compare(float fieldValue)
        {
            if (targetValue.CompareTo(fieldValue) == comparison)
            {
                FireEvent();
            }
        }
    }

    public class CompletionTransition : TransitionTrigger
    {
        private readonly Node rootNode;

        public CompletionTransition(Node rootNode)
        {
            this.rootNode = rootNode;
            rootNode.OnNodeComplete += OnNodeComplete;
        }

        private void OnNodeComplete()
        {
            FireEvent();
        }

        public override void Refresh()
        {
            if (rootNode.IsComplete)
            {
                FireEvent();
            }
        }
    }
}
