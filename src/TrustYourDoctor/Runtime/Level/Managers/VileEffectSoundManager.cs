/*
 * Ties an FMOD sound to a VileObject on the same GameObject. Starting the effect plays the event
 * at this position and keeps the returned handle. Stopping it stops that instance with a fade-out
 * and clears the handle. Without a VileObject, the component removes itself.
 */
using MiteZa.GameModules;
using FMODUnity;
using TrustYourDoctor.Runtime.Level.VileEffect;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Level.Managers
{
    public class VileEffectSoundManager : MonoBehaviour
    {
        AudioData vileSound;

        [SerializeField]EventReference sound;

        void Awake()
        {
            if (!TryGetComponent<VileObject>(out var vileObject))
            {
                Destroy(this);
                return;
            }

            vileObject.OnStart += OnEffectStart;
            vileObject.OnStop += OnEffectStop;
        }

        void OnEffectStop()
        {
            // The null check makes a stop with no earlier start, or a repeated stop, do nothing.
            if (vileSound != null)
            {
                vileSound.audioInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                vileSound = null;
            }
        }

        void OnEffectStart()
        {
            vileSound = AudioManager.instance.TransitionManager
                .GetSound(sound, false, false, false, true)
                .Play(transform.position, false);
        }
    }
}
