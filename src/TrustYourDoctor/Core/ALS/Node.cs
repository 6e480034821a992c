/*
 * Base of the layer system's nodes: it keeps outgoing transitions grouped by target node and
 * raises events when it starts, begins transitioning out and completes, which Transition objects
 * subscribe to in order to decide when they may fire. A version counter, bumped on each
 * transition-out, lets a pending delayed transition-in detect that its target has been left again.
 */
using System;
using System.Collections.Generic;

namespace TrustYourDoctor.Core.ALS
{
    public abstract class Node
    {
        /// <summary>
        /// Several transitions may lead to the same target; each target's list is created on first
        /// use by GetTransitionList.
        /// </summary>
        private Dictionary<Node, List<Transition>> transitions;

        private int version;
        public int Version => version;

        private bool isComplete;
        public bool IsComplete => isComplete;

        public event Action OnNodeStart;
        public event Action OnTransitionStart;
        public event Action OnNodeComplete;

        public Node()
        {
            transitions = new Dictionary<Node, List<Transition>>();
        }

        public virtual void Dispose()
        {
            foreach (List<Transition> transitionList in transitions.Values)
            {
                foreach (Transition transition in transitionList)
                {
                    transition.Dispose();
                }
            }
            transitions = null;
        }

        protected List<Transition> GetTransitionList(Node targetNode)
        {
            if (!transitions.TryGetValue(targetNode, out List<Transition> transitionList))
            {
                transitionList = new List<Transition>();
                transitions.Add(targetNode, transitionList);
            }
            return transitionList;
        }

        protected virtual void OnComplete()
        {
            isComplete = true;
            OnNodeComplete?.Invoke();
        }

        public void AddTransition(Node targetNode, TransitionType transitionType, TransitionTrigger transitionTrigger = null, float delay = 0f)
        {
            List<Transition> transitionList = GetTransitionList(targetNode);
            Transition newTransition = new Transition(this, targetNode, transitionType, transitionTrigger, delay);
            transitionList.Add(newTransition);
        }

        /// <summary>
        /// The base never invokes onEnd; an override must call it, because a WaitForFadeout
        /// transition moves into its target only from that callback.
        /// </summary>
        public virtual void BeginTransitionOut(bool immediate, Action onEnd)
        {
            version++;
            OnTransitionStart?.Invoke();
        }

        /// <summary>
        /// isComplete is cleared before OnNodeStart is raised, so a completion trigger refreshed on
        /// start does not see a completion left over from an earlier activation.
        /// </summary>
        public virtual void SetActive()
        {
            isComplete = false;
            OnNodeStart?.Invoke();
        }

        public virtual void BeginTransitionIn()
        {

        }
    }
}
