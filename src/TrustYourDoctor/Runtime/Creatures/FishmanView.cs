/*
 * Thin view wrapper that fires the "Die" animator trigger and adds listeners to the event
 * propagated by AnimationEventPropagation.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TrustYourDoctor.Runtime.Creatures
{
    public class FishmanView : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private AnimationEventPropagation animEventManager;

        public void RegisterOnAnimEndEvent(UnityAction action)
        {
            animEventManager.@event.AddListener(action);
        }

        public void StartDeathAnim()
        {
            animator.SetTrigger("Die");
        }
    }
}
