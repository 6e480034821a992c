/*
 * While enabled, plays a sound at this object's position each time the visual effect sends its
 * "OnSparkSpawn" output event.
 */
using UnityEngine;
using UnityEngine.VFX;

namespace TrustYourDoctor.Runtime.VFX
{
    public class VFXEventSoundPlayer : MonoBehaviour
    {
        [SerializeField] private VisualEffect visualEffect;
        [SerializeField] private FMODUnity.EventReference sound;

        private UnsubscriptionToken unsubscriptionToken;

        private void OnEnable()
        {
            // Hooks up only when both the effect and the sound are set. Otherwise the token stays
            // null, which is why OnDisable uses ?.
            if (visualEffect && !sound.IsNull) 
                unsubscriptionToken = visualEffect.HookupEvent("OnSparkSpawn", PlaySound);
        }

        private void OnDisable()
        {
            unsubscriptionToken?.Unsubscribe();
        }

        private void PlaySound(VFXOutputEventArgs obj)
        {
            AudioManager.instance.PlayOneShot(sound, transform.position);
        }
    }
}
