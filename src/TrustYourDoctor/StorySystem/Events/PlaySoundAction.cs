/*
 * Story action that gets an FMOD event instance for the configured sound from the audio transition
 * manager and plays it. If GetSound returns null, the play call is skipped.
 */
using MiteZa.Core;
using MiteZa.Extensions;
using FMODUnity;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class PlaySoundAction : ProgrammableEventAction
    {
        [SerializeField] EventReference sound;

        public override void ProcessAction()
        {
            var evt = AudioManager.instance.TransitionManager.GetSound(sound, false, true, true, true);
            evt?.Play(false);
        }
    }
}
