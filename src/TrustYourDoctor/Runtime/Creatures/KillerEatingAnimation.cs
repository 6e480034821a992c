/*
 * Lets callers register a listener on the animation event propagation component's event, and
 * A_DoKillVFX plays a random effect from the effects manager's tentacle eating effects.
 */
using MiteZa.Core;
using TrustYourDoctor.Runtime.VFX;
using UnityEngine;
using UnityEngine.Events;

namespace TrustYourDoctor.Runtime.Creatures
{
public class KillerEatingAnimation : MonoBehaviour
{
    [SerializeField] 
    private AnimationEventPropagation eventsManager;

    public void RegisterOnAnimEndEvent(UnityAction action)
    {
        eventsManager.@event.AddListener(action);
    }
    
    public void A_DoKillVFX()
    {
        var killVFX = Singleton<EffectsManager>.Instance.tentancaleEatingEffects;
        killVFX.PlayRandom();
    }
}
}
