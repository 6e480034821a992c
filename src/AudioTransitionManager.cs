/*
 * Keeps a table of AudioData entries keyed by GUID and applies audio transitions to them.
 * Game-state, day-state, pause and creature events are mapped to AudioTransitionState values and
 * sent through ExecuteTransition. For each entry, ExecuteTransition runs its specific behaviour
 * or, failing that, its global one, and drops temporary entries that have stopped. During that
 * loop iteratorLock defers adds and removals to queues applied afterwards, so behaviours can call
 * GetSound or RemoveSound safely. SwitchSound swaps an entry's event once its old instance
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using FMOD.Studio;
using FMODUnity;
using GUID = FMOD.GUID;
using JetBrains.Annotations;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.EventsBus;

public class AudioTransitionManager{
          public AudioTransitionState LastTransition => lastTransition;
          /// <summary>
          /// Incremented at the start of ExecuteTransition, so behaviours already see the new
          /// count.
          /// </summary>
          public int TransitionID => transitionTracker;

          /// <summary>
          /// These transitions never trigger an entry's globalBehaviour; entries react to them only
          /// through their own transitionBehaviourData.
          /// </summary>
          private readonly HashSet<AudioTransitionState> globalExcludedTransitions = new(new AudioTransitionComparer())
                    { AudioTransitionState.Creature_ManipulatorActivated, AudioTransitionState.Creature_ManipulatorDeactivated };
          
          private Dictionary<GUID, AudioData> runtimeAudioDatabase = new(new GUIDComparer());
          private List<GUID> removeQueue = new();
          private List<(GUID, AudioData)> addQueue = new();
          
          private bool iteratorLock;
          private int transitionTracker = 0;
          /// <summary>
          /// previousTransition is set before behaviours run and is used to skip repeats.
          /// lastTransition is set only after they finish.
          /// </summary>
          private AudioTransitionState previousTransition = AudioTransitionState.NONE;
          private AudioTransitionState lastTransition = AudioTransitionState.NONE;

          private struct GUIDComparer : IEqualityComparer<GUID>
          {
                    public bool Equals(GUID x, GUID y)
                              => x == y;

                    public int GetHashCode(GUID obj) => obj.GetHashCode();
          }

          public AudioTransitionManager(){
                    // The GameStatesModule must already be registered in the global modules when
                    // this object is constructed.
                    GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentStateChanged +=
                              OnGameStateChanged;
          }

          public void InitiateGameEvents(){
                    // If the event module is missing, nothing is subscribed and these events never
                    // reach the audio.
                    if (!GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule)) return;

                    eventGameModule.DayFlowEventsBus.OnDayStateChanged += OnDayStateChanged;
                    eventGameModule.UIEventBus.OnPauseEntered += OnPaused;
                    eventGameModule.UIEventBus.OnPauseExited += OnUnPaused;
                    eventGameModule.CreaturesEventBus.OnCreatureActivated += OnCreatureActivated;
                    eventGameModule.CreaturesEventBus.OnCreatureDectivated += OnCreatureDeactivated;
          }

          private void OnGameStateChanged(GameState argGameState){
                    // Example: a GameplayState maps to Game_Morning; any state not listed maps to
                    // NONE, which ExecuteTransition ignores.
                    AudioTransitionState transition = argGameState switch{
                              MainMenuState => AudioTransitionState.MainMenu,
                              CutsceneState => AudioTransitionState.Game_Cutscene,
                              GameplayState => AudioTransitionState.Game_Morning,
                              _ => AudioTransitionState.NONE
                    };
                    
                    ExecuteTransition(transition);
          }

          [UsedImplicitly]
          private void OnDayStateChanged(DayState argDayState){
                    // Night states map to Game_Night. Day conclusion and ending selection map to
                    // NONE and leave the audio as it is. Every other day state counts as morning.
                    AudioTransitionState transition = argDayState switch{
                              NightState => AudioTransitionState.Game_Night,
                              DayConclusionState or EndingSelectionState => AudioTransitionState.NONE,
                              _ => AudioTransitionState.Game_Morning
                    };
                    
                    ExecuteTransition(transition);
          }

          [UsedImplicitly]
          private void OnPaused(){
                    ExecuteTransition(AudioTransitionState.Game_Paused);
          }

          [UsedImplicitly]
          private void OnUnPaused(){
                    ExecuteTransition(AudioTransitionState.Game_UnPaused);
          }

          [UsedImplicitly]
          private void OnCreatureActivated(Creature argCreature){
                    // Only ManipulatorCreature produces a transition; other creatures are ignored.
                    switch (argCreature){
                              case TrustYourDoctor.Core.Creatures.ManipulatorCreature:
                                        ExecuteTransition(AudioTransitionState.Creature_ManipulatorActivated);
                                        break;
                    }
          }

          [UsedImplicitly]
          private void OnCreatureDeactivated(Creature argCreature){
                    switch (argCreature){
                              case TrustYourDoctor.Core.Creatures.ManipulatorCreature:
                                        ExecuteTransition(AudioTransitionState.Creature_ManipulatorDeactivated);
                                        break;
                    }
          }
          
          private void ExecuteTransition(AudioTransitionState transitionType){
                    // Repeats are dropped. Because NONE returns before previousTransition is
                    // updated, the sequence Morning, NONE, Morning runs Morning only once, while
                    // Paused, UnPaused, Paused runs all three.
                    if (transitionType is AudioTransitionState.NONE || previousTransition == transitionType) return;
                    
                    previousTransition = transitionType;
                    transitionTracker++;

                    iteratorLock = true;
                    foreach ((GUID guid, AudioData audioData) in runtimeAudioDatabase){
                              // Specialized action
                              if (audioData.transitionBehaviourData.TryGetValue(transitionType, out AudioTransitionBehaviour behaviour)){
                                        behaviour.Execute(audioData);
                              }
                              // Global action
                              else if (!globalExcludedTransitions.Contains(transitionType) && 
                                       audioData.globalBehaviour is {} globalBehaviour){
                                        globalBehaviour.Execute(audioData);
                              }

                              // Check if to remove sound
                              if (!audioData.temporary) continue;
                              
                              // The check comes after the behaviour, so a temporary sound that the
                              // behaviour just stopped or began fading out is queued for removal
                              // in this same pass.
                              audioData.audioInstance.getPlaybackState(out PLAYBACK_STATE state);
                              
                              if (state is PLAYBACK_STATE.STOPPED or PLAYBACK_STATE.STOPPING){
                                        removeQueue.Add(guid);
                              }
                    }

                    // Queued changes are applied only after enumeration ends, because changing the
                    // dictionary during foreach throws.
                    if (removeQueue.Count > 0){
                              foreach (GUID guid in removeQueue){
                                        runtimeAudioDatabase.Remove(guid);
                              }
                              
                              removeQueue.Clear();
                    }

                    if (addQueue.Count > 0){
                              foreach ((GUID guid, AudioData audioData) in addQueue){
                                        runtimeAudioDatabase.Add(guid, audioData);
                              }
                              
                              addQueue.Clear();
                    }
                    
                    iteratorLock = false;
                    lastTransition = transitionType;
          }

          /// <summary>
          /// An existing entry is returned as is; the flags and defaultBehaviour apply only when a
          /// new entry is created.
          /// </summary>
          public AudioData GetSound(EventReference eventRef, bool keepCached = false, bool allowRestart = false, bool temporary = false, bool defaultBehaviour = true){
                    return GetSound(eventRef.Guid, eventRef, keepCached, allowRestart, temporary, defaultBehaviour);
          }
          
          public AudioData GetSound(GUID guid, EventReference eventRef, bool keepCached = false, bool allowRestart = false, bool temporary = false, bool defaultBehaviour = true){
                    // A null GUID returns null and registers nothing.
                    if (guid.IsNull) return null;
                    
                    if (runtimeAudioDatabase.TryGetValue(guid, out AudioData data)){
                              return data;
                    }

                    data = new AudioData(eventRef, keepCached, allowRestart, temporary);

                    if (defaultBehaviour){
                              data.SetDefaultBehaviour();
                    }
                    
                    // Queue add, because might modify the data while iterating
                    if (iteratorLock){
                              addQueue.Add((guid, data));
                    }else{
                              runtimeAudioDatabase.Add(guid, data);
                    }

                    return data;
          }

          /// <summary>
          /// Looks up by the event's GUID, which misses entries stored under a different key, such
          /// as the ambient slot after its event is switched.
          /// </summary>
          public bool TryGetSound(EventReference eventRef, out AudioData audioData){
                    return runtimeAudioDatabase.TryGetValue(eventRef.Guid, out audioData);
          }

          public bool TryGetSound(GUID guid, out AudioData audioData){
                    return runtimeAudioDatabase.TryGetValue(guid, out audioData);
          }

          public void RemoveSound(EventReference eventRef){
                    RemoveSound(eventRef.Guid);
          }
          
          public void RemoveSound(GUID guid){
                    // Deferred while ExecuteTransition is enumerating, and applied when that loop
                    // finishes.
                    if (iteratorLock){
                              removeQueue.Add(guid);
                              return;
                    }
                    
                    runtimeAudioDatabase.Remove(guid);
          }

          /// <summary>
          /// Removes the entry (deferred while locked) and stops the old instance, fading out
          /// unless immediate is true. When the old instance reports stopped or becomes invalid,
          /// the data is pointed at the new event, replayed if allowed, and stored again under the
          /// same key. Example: the game moves to MainMenu before the fade ends, so the new event
          /// is set but not played.
          /// </summary>
          public void SwitchSound(GUID soundGuid, EventReference newEventRef, bool immediate = false, params AudioTransitionState[] allowedPlayableStates){
                    if (!runtimeAudioDatabase.TryGetValue(soundGuid, out AudioData audioData)){
                              UnityEngine.Debug.Log($"Can not switch audio reference because audio data not found for {soundGuid}");
                              return;
                    }

                    // Compares against the event currently loaded, not the dictionary key.
                    if (audioData.CurrentGuid == newEventRef.Guid) return;
                    
                    RemoveSound(soundGuid);
                    audioData.Stop(immediate);
                    
                    // EventInstance is a struct passed by value, so the callback polls the old
                    // handle even though SetEventReference later clears the field.
                    AudioManager.instance.OnAudioComplete(audioData.audioInstance, () => {
                              audioData.SetEventReference(newEventRef);
                              
                              // Before the audio ended, might have a new transition added on top of it
                              if (!allowedPlayableStates.IsNullOrEmpty() && allowedPlayableStates.Contains(LastTransition)){
                                        // Stop already cleared isPaused, so this Play is not
                                        // blocked by an earlier pause.
                                        audioData.Play();
                              }
                              
                              // If another GetSound created the same GUID while the old event was
                              // stopping, the switched sound replaces that entry.
                              runtimeAudioDatabase[soundGuid] = audioData;
                    });
          }
}
