/*
 * A visibility anomaly view that shows or hides a target object and plays a "Hide" animator
 * trigger when the anomaly ends. The controller attaches the object's destruction to the
 * AnimationEventPropagation event on the animator's object, adding that component if it is
 * missing, so the view is destroyed when the animation raises that event. If there is no animator,
 * the view is destroyed at once.
 */
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    public class AnimatedAnomalyView : VisibilityAnomalyView
    {
        [SerializeField] 
        private GameObject target;

        [SerializeField] 
        protected Animator animator;
        
        /// <summary>
        /// Falls back to this view's own object when no target is assigned.
        /// </summary>
        protected GameObject Target => target ? target : gameObject;

        public override VisibilityAnomalyProvider.Controller GetAnomalyController(VisibilityAnomalyProvider anomalyProvider)
        {
            return new Controller(anomalyProvider, this);
        }

        public override void SetVisible(bool visible)
        {
            Target.SetActive(visible);
        }

        private class Controller : VisibilityAnomalyProvider.Controller
        {
            public Controller(TrustYourDoctor.Core.SanitySystem.AnomalyProvider root, VisibilityAnomalyView anomalyView) : base(root, anomalyView)
            {
            }
            
            protected override void End()
            {
                // The view may already be destroyed; in that case End does nothing, not even the
                // base call.
                if (!anomalyView)
                    return;
                AnimatedAnomalyView animatedAnomalyView = anomalyView as AnimatedAnomalyView;
                Animator animator = animatedAnomalyView!.animator;
                if (animator)
                {
                    if (!animator.gameObject.TryGetComponent(out AnimationEventPropagation propagation))
                    {
                        propagation = animator.gameObject.AddComponent<AnimationEventPropagation>();
                        // A newly added component gets its event created here before a listener is
                        // attached.
                        propagation.@event = new();
                    }

                    propagation.@event.AddListener(()=>
                    {
                        Object.Destroy(anomalyView.gameObject);
                    });
                    Debug.Log($"Trigger hide on gameObject {anomalyView.gameObject.name}", anomalyView.gameObject);
                    // Destruction now waits for the Hide animation to raise the propagated event.
                    animator.SetTrigger("Hide");
                }
                else
                {
                    Debug.LogError("Animator not found on AnimatedAnomalyView");
                    Object.Destroy(anomalyView.gameObject);
                }

                base.End();
            }
        }
    }
}
