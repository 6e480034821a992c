/*
 * Wraps one FMOD event instance together with its playback flags and its reactions to audio
 * transitions. The instance is created lazily by EnsureInstanceExists, and Play starts it unless
 * it is already running. isPaused blocks Play until SetPaused(false) or Stop clears it.
 * AudioTransitionManager reads transitionBehaviourData for transition-specific reactions and falls
 * back to globalBehaviour.
 */
using System.Collections.Generic;
using MiteZa.Extensions;
using FMOD.Studio;
using FMODUnity;
using GUID = FMOD.GUID;
using UnityEngine;

public class AudioData
{
          /// <summary>
          /// When false, the instance is released right after start. FMOD frees it once it stops,
          /// isValid then fails, and the next Play creates a fresh instance.
          /// </summary>
          private readonly bool keepCached;
          /// <summary>
          /// When true, Play calls start even while the event is playing or starting, which
          /// restarts it.
          /// </summary>
          private readonly bool allowRestart;

          /// <summary>
          /// AudioTransitionManager drops temporary entries once they report stopped or stopping
          /// after a transition.
          /// </summary>
          public readonly bool temporary;
          
          private EventReference eventRef;
          public EventInstance audioInstance;

          public AudioTransitionBehaviour globalBehaviour;
          /// <summary>
          /// Set only through SetPaused and cleared by Stop.
          /// </summary>
          private bool isPaused;
          

          public Dictionary<AudioTransitionState, AudioTransitionBehaviour> transitionBehaviourData;
          public GUID CurrentGuid => eventRef.Guid;

          public AudioData(EventReference eventRef, bool keepCached, bool allowRestart, bool temporary) {
                    this.temporary = temporary;
                    this.eventRef = eventRef;
                    this.keepCached = keepCached;
                    this.allowRestart = allowRestart;
                    transitionBehaviourData = new Dictionary<AudioTransitionState, AudioTransitionBehaviour>(new AudioTransitionComparer());
          }

          public void Play(bool ignoreIsPaused = false){
                    // default places the sound at Vector3.zero.
                    Play(default, ignoreIsPaused);
          }

          public AudioData Play(Vector3 position, bool ignoreIsPaused = false){
                    EnsureInstanceExists();

                    if (isPaused && !ignoreIsPaused){
                              Debug.LogError($"Can not play {eventRef} because the sound is supposed to be paused!");
                              return this;
                    }

                    audioInstance.set3DAttributes(RuntimeUtils.To3DAttributes(position));

                    audioInstance.getPlaybackState(out PLAYBACK_STATE state);
                    
                    // Example: PLAYING with allowRestart false does nothing, while STOPPED, or
                    // PLAYING with allowRestart true, calls start.
                    if (state is not (PLAYBACK_STATE.PLAYING or PLAYBACK_STATE.STARTING) || allowRestart){
                              audioInstance.start();

                              if (!keepCached)
                                        audioInstance.release();
                    }

                    return this;
          }


          public void EnsureInstanceExists(){
                    if (!audioInstance.isValid()){
                              audioInstance = RuntimeManager.CreateInstance(eventRef.Guid);
                    }
          }

          /// <summary>
          /// Resetting the handle to default makes isValid false, so the next Play builds an
          /// instance for the new event.
          /// </summary>
          public void SetEventReference(EventReference newEventRef){
                    eventRef = newEventRef;

                    if (audioInstance.isValid()){
                              // Release can occur only when playable
                              audioInstance.release();
                    }

                    audioInstance = default;
          }

          public AudioData SetGlobalBehaviour(AudioTransitionBehaviour behaviour){
                    globalBehaviour = behaviour;
                    return this;
          }

          public AudioData SetTransitionBehaviour(AudioTransitionState transitionType, AudioTransitionBehaviour behaviour){
                    transitionBehaviourData[transitionType] = behaviour;
                    return this;
          }

          /// <summary>
          /// Pause and unpause follow the game's pause menu, and every other non-excluded
          /// transition stops the sound immediately.
          /// </summary>
          public AudioData SetDefaultBehaviour(){
                    transitionBehaviourData[AudioTransitionState.Game_Paused] = AudioTransitionBehaviour.Pause;
                    transitionBehaviourData[AudioTransitionState.Game_UnPaused] = AudioTransitionBehaviour.UnPause;
                    
                    globalBehaviour = AudioTransitionBehaviour.StopImmediate;
                    
                    return this;
          }

          public AudioData SetPauseUnpauseBehaviour(){
                    transitionBehaviourData[AudioTransitionState.Game_Paused] = AudioTransitionBehaviour.Pause;
                    transitionBehaviourData[AudioTransitionState.Game_UnPaused] = AudioTransitionBehaviour.UnPause;
                    return this;
          }
          
          /// <summary>
          /// Stopped or stopping instances are skipped, so isPaused keeps its old value in that
          /// case.
          /// </summary>
          public void SetPaused(bool paused){
                    audioInstance.getPlaybackState(out var state);

                    if (state is PLAYBACK_STATE.STOPPED or PLAYBACK_STATE.STOPPING)
                              return;

                    audioInstance.setPaused(paused);
                    isPaused = paused;
          }

          /// <summary>
          /// isPaused is cleared even when the call returns false because the sound was already
          /// stopped or stopping.
          /// </summary>
          public bool Stop(bool immediate = false){
                    isPaused = false;

                    audioInstance.getPlaybackState(out var state);

                    if (state is PLAYBACK_STATE.STOPPED or PLAYBACK_STATE.STOPPING){
                              return false;
                    }

                    audioInstance.stop(immediate ? STOP_MODE.IMMEDIATE : STOP_MODE.ALLOWFADEOUT);
                    return true;
          }
}
