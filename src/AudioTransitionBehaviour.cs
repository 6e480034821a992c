/*
 * Defines transition behaviours: strategy objects that act on an AudioData when an audio
 * transition runs. Callers get them only through the static properties and factory methods,
 * because every subclass is private. Pause, stop and play act on the AudioData at once. The fade
 * variants start a coroutine on AudioManager.instance. It stops the current sound, waits until
 * FMOD reports it stopped, then plays a target resolved through TransitionManager. The coroutine
 * compares TransitionManager.TransitionID before and after the wait, and skips the target if the
 * ID changed meanwhile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

/// <summary>
/// Equality is plain ==, and the hash is the value cast to int, so each distinct state hashes to
/// its own number.
/// </summary>
public struct AudioTransitionComparer : IEqualityComparer<AudioTransitionState>
{
    public bool Equals(AudioTransitionState x, AudioTransitionState y) => x == y;

    public int GetHashCode(AudioTransitionState obj) => (int)obj;
}


public abstract class AudioTransitionBehaviour
{
    #region static properties

    /// <summary>
    /// Each property access creates a new behaviour object. Pause and UnPause differ only in the
    /// flag passed to SetPaused, and StopImmediate and FadeOut pass true and false to Stop.
    /// </summary>
    public static AudioTransitionBehaviour Pause => (new _Pause(true));
    public static AudioTransitionBehaviour UnPause => (new _Pause(false));
    public static AudioTransitionBehaviour StopImmediate => (new _Stop(true));
    public static AudioTransitionBehaviour FadeOut => (new _Stop(false));
    public static AudioTransitionBehaviour DoNothing => (new _Skip());

    #endregion


    #region static methods

    /// <summary>
    /// With a null provider the sound plays through the parameterless Play. Otherwise the provider
    /// is invoked in Execute, so the position is read when the transition fires, not when the
    /// behaviour is built.
    /// </summary>
    public static AudioTransitionBehaviour Play(Func<Vector3> positionProvider = null)
    {
        return new _Play(positionProvider);
    }

    /// <summary>
    /// The target must already be known to TransitionManager.TryGetSound. If no sound is found
    /// under the GUID, the fade ends as a plain stop.
    /// </summary>
    public static AudioTransitionBehaviour FadeInto(FMOD.GUID soundGuid, Func<Vector3> positionProvider = null)
    {
        return new _FadeIntoExisting(soundGuid, positionProvider);
    }

    public static AudioTransitionBehaviour FadeInto(Func<FMOD.GUID> guidProider, Func<Vector3> positionProvider = null)
    {
        return new _FadeIntoExisting(guidProider, positionProvider);
    }

    /// <summary>
    /// The EventReference overloads resolve their target with TransitionManager.GetSound instead of
    /// TryGetSound, so no existence check is made here.
    /// </summary>
    public static AudioTransitionBehaviour FadeInto(EventReference eventReference, Func<Vector3> positionProvider = null)
    {
        return new _FadeExistingOrCreateNew(eventReference, positionProvider);
    }

    public static AudioTransitionBehaviour FadeInto(Func<EventReference> eventProvider, Func<Vector3> positionProvider = null)
    {
        return new _FadeExistingOrCreateNew(eventProvider, positionProvider);
    }

    public static AudioTransitionBehaviour Custom(Action<AudioData> onTransition)
    {
        return new _Custom(onTransition);
    }

    #endregion


    #region declaration

    private class _Pause : AudioTransitionBehaviour
    {
        private readonly bool pause;

        public _Pause(bool pause)
        {
            this.pause = pause;
        }


        public override void Execute(AudioData audioData)
        {
            audioData.SetPaused(pause);
        }
    }

    private class _Stop : AudioTransitionBehaviour
    {
        private readonly bool immediate;

        public _Stop(bool immediate)
        {
            this.immediate = immediate;
        }


        public override void Execute(AudioData audioData)
        {
            audioData.Stop(immediate);
        }
    }

    private class _Play : AudioTransitionBehaviour
    {
        private Func<Vector3> positionProvider;


        public _Play(Func<Vector3> positionProvider)
        {
            this.positionProvider = positionProvider;
        }


        public override void Execute(AudioData audioData)
        {
            if (positionProvider == null)
                audioData.Play();
            else
                audioData.Play(positionProvider.Invoke());
        }
    }

    private abstract class _FaderBase : AudioTransitionBehaviour
    {
        protected Func<Vector3> positionProvider;


        public override void Execute(AudioData audioData)
        {
            // Execute returns at once; the stop, the wait and the play happen over later frames on
            // AudioManager's coroutine runner.
            AudioManager.instance.StartCoroutine(E_Fade(audioData));
        }


        protected virtual IEnumerator E_Fade(AudioData audioData)
        {
            // Captured so that the wait loop and the final check can tell whether TransitionID
            // changed during the fade. A change ends the wait and skips playing the target.
            int initialState = AudioManager.instance.TransitionManager.TransitionID;
            // The wait happens only when Stop() returns true; otherwise the target plays in the
            // same frame. The loop polls once per frame and also exits if getPlaybackState returns
            // an error, so an invalid instance cannot keep it looping.
            if (audioData.Stop())
                while (initialState == AudioManager.instance.TransitionManager.TransitionID)
                {
                    if (audioData.audioInstance.getPlaybackState(out PLAYBACK_STATE state) != FMOD.RESULT.OK
                        || state == PLAYBACK_STATE.STOPPED)
                        break;

                    yield return null;
                }


            // Checked again because the loop also ends when the ID changes, and in that case the
            // target must not start.
            if (initialState == AudioManager.instance.TransitionManager.TransitionID)
            {
                AudioData target = GetFadeTarget();
                if (target == null)
                    yield break;

                if (positionProvider == null)
                    target.Play();
                else
                    target.Play(positionProvider.Invoke());
            }
        }


        protected abstract AudioData GetFadeTarget();
    }

    private class _FadeIntoExisting : _FaderBase
    {
        private readonly Func<FMOD.GUID> guidProvider;

        /// <summary>
        /// The fixed GUID is wrapped in a lambda so both constructors share the provider-based
        /// path. The provider runs only when the target is resolved, after the old sound has
        /// stopped.
        /// </summary>
        public _FadeIntoExisting(FMOD.GUID guid, Func<Vector3> positionProvider)
            : this(() => guid, positionProvider)
        {
        }

        public _FadeIntoExisting(Func<FMOD.GUID> guidProvider, Func<Vector3> positionProvider)
        {
            this.positionProvider = positionProvider;
            this.guidProvider = guidProvider;
        }


        /// <summary>
        /// Returns null when there is no provider or no sound is registered under the GUID, which
        /// makes E_Fade finish without playing anything.
        /// </summary>
        protected override AudioData GetFadeTarget()
        {
            if (guidProvider == null)
                return null;

            if (AudioManager.instance.TransitionManager.TryGetSound(guidProvider.Invoke(), out AudioData audio))
                return audio;

            return null;
        }
    }

    private class _FadeExistingOrCreateNew : _FaderBase
    {
        private readonly Func<EventReference> eventProvider;


        public _FadeExistingOrCreateNew(EventReference eventReference, Func<Vector3> positionProvider)
            : this(() => eventReference, positionProvider)
        {
        }

        public _FadeExistingOrCreateNew(Func<EventReference> eventProvider, Func<Vector3> positionProvider)
        {
            this.eventProvider = eventProvider;
            this.positionProvider = positionProvider;
        }


        /// <summary>
        /// The event provider is invoked only after the old sound stops, so it can return a
        /// reference chosen at that moment.
        /// </summary>
        protected override AudioData GetFadeTarget()
        {
            if (eventProvider == null)
                return null;

            return AudioManager.instance.TransitionManager.GetSound(eventProvider.Invoke());
        }
    }

    private class _Skip : AudioTransitionBehaviour
    {
        public override void Execute(AudioData audioData)
        {
        }
    }

    private class _Custom : AudioTransitionBehaviour
    {
        private readonly Action<AudioData> onTransition;


        public _Custom(Action<AudioData> onTransition)
        {
            this.onTransition = onTransition;
        }


        /// <summary>
        /// A null action is allowed; the null-conditional call then makes the transition do
        /// nothing.
        /// </summary>
        public override void Execute(AudioData audioData) => onTransition?.Invoke(audioData);
    }

    #endregion


    #region members

    public abstract void Execute(AudioData audioData);

    #endregion
}
