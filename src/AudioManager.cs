/*
 * Holds one persistent AudioManager per run and builds the audio setup in Awake. Awake loads the
 * event reference database, sets VCA volumes from the settings model, and creates the
 * AudioTransitionManager. It then registers the ambience, menu and theme sounds with their
 * transition behaviours. Game events are hooked only once the game modules report they are
 * initialized. Helpers play one-shots, swap the event behind the ambient slot, and call back when
 * an instance finishes by polling it in a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using FMOD.Studio;
using FMODUnity;
using GUID = FMOD.GUID;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

public class AudioManager : MonoBehaviour{
          public static AudioManager instance { get; private set; }
          public FMODEventReference references { get; private set; }
          public AudioTransitionManager TransitionManager { get; private set; }
          
          public VCA musicVca;
          public VCA sfxVca;
          public VCA dialogueVca;

          /// <summary>
          /// Key of the ambient slot in the transition manager. It comes from ambienceMusic's GUID
          /// and stays the key after SetAmbientMusic swaps the event that the slot plays.
          /// </summary>
          public static GUID AmbientSoundGuid;

          private void Awake(){
                    // A second manager removes its own component and skips the rest of setup.
                    if (instance != null && instance != this){
                              Destroy(this);
                              return;
                    }

                    instance = this;

                    // references must load before the next line and before InitiateSounds, both of
                    // which read it.
                    references = Resources.Load<FMODEventReference>("FMODEventReferenceDatabase");
                    AmbientSoundGuid = references.ambienceMusic.Guid;
                    
                    InitVCA();
                    
                    DontDestroyOnLoad(this);
                    
                    GameModulesHandler.GameModules.OnModulesInitialized += OnModulesInitialized;

                    // Created before InitiateSounds, which registers its sounds into this manager.
                    TransitionManager = new AudioTransitionManager();

                    InitiateSounds();

                    GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentStateChanged += OnGameStateChanged;
          }

          private void InitVCA(){
                    musicVca = RuntimeManager.GetVCA("vca:/Music");
                    sfxVca = RuntimeManager.GetVCA("vca:/SFX");
                    dialogueVca = RuntimeManager.GetVCA("vca:/Dialogs");
                    
                    var model = GameModulesHandler.GlobalModules.GetModule<TrustYourDoctor.Core.Settings.SettingsGameModule>().Model;

                    // FMOD VCA volume is a linear level where 0 is silent and 1 leaves the mix
                    // unchanged.
                    musicVca.setVolume(model.MusicVolume);
                    sfxVca.setVolume(model.SfxVolume);
                    dialogueVca.setVolume(model.DialogueVolume);
          }


          private void OnGameStateChanged(GameState argState){
          }

          /// <summary>
          /// Every sound here is created with defaultBehaviour false, so pause handling and the
          /// global stop exist only where SetDefaultBehaviour or explicit entries add them. Day and
          /// night ambience ignore their own transition and fade into each other on the opposite
          /// one.
          /// </summary>
          private void InitiateSounds(){
                    AudioTransitionBehaviour doNothing = AudioTransitionBehaviour.DoNothing;
                    AudioTransitionBehaviour stopImmediate = AudioTransitionBehaviour.StopImmediate;

                    TransitionManager.GetSound(references.dayAmbiance, false, false, false, false)
                              .SetDefaultBehaviour()
                              .SetTransitionBehaviour(AudioTransitionState.Game_Morning, doNothing)
                              .SetTransitionBehaviour(AudioTransitionState.Game_Night,
                                        AudioTransitionBehaviour.FadeInto(references.nightAmbiance));

                    TransitionManager.GetSound(references.nightAmbiance, false, false, false, false)
                              .SetDefaultBehaviour()
                              .SetTransitionBehaviour(AudioTransitionState.Game_Night, doNothing)
                              .SetTransitionBehaviour(AudioTransitionState.Game_Morning,
                                        AudioTransitionBehaviour.FadeInto(references.dayAmbiance));

                    // The ambient slot uses AmbientSoundGuid as its key. It has no global
                    // behaviour, so transitions without an entry leave it playing.
                    TransitionManager.GetSound(AmbientSoundGuid, references.ambienceMusic, false, false, false, false)
                              .SetTransitionBehaviour(AudioTransitionState.MainMenu, stopImmediate)
                              .SetTransitionBehaviour(AudioTransitionState.Game_Cutscene,
                                        AudioTransitionBehaviour.FadeInto(() =>
                                                  TransitionManager.LastTransition
                                                            is not AudioTransitionState.MainMenu
                                                            ? GameModulesHandler.GlobalModules
                                                                      .GetModule<GameStatesModule>().gameStateMachine.CurrentState is
                                                                      CutsceneState state
                                                                      ? state._cutsceneInfo.music
                                                                      : default
                                                            : default))
                              .SetTransitionBehaviour(AudioTransitionState.Creature_ManipulatorActivated, 
                                        AudioTransitionBehaviour.FadeInto(references.vileThemeMusic));

                    // Complements the ambient slot: menu music fades into the cutscene music only
                    // when the cutscene follows MainMenu, and fades into the ambient slot on
                    // Game_Morning.
                    TransitionManager.GetSound(references.mainMenuMusic, false, false, false, false)
                              .SetTransitionBehaviour(AudioTransitionState.MainMenu, AudioTransitionBehaviour.Play())
                              .SetTransitionBehaviour(AudioTransitionState.Game_Cutscene,
                                        AudioTransitionBehaviour.FadeInto(() =>
                                                  TransitionManager.LastTransition.Debug() == AudioTransitionState.MainMenu
                                                            ? GameModulesHandler.GlobalModules
                                                                      .GetModule<GameStatesModule>().gameStateMachine.CurrentState is
                                                                      CutsceneState state
                                                                      ? state._cutsceneInfo.music
                                                                      : default
                                                            : default))
                              .SetTransitionBehaviour(AudioTransitionState.Game_Morning, AudioTransitionBehaviour.FadeInto(() => AmbientSoundGuid));

                    // The explicit DoNothing entries keep the theme playing through the pause
                    // menu. The manipulator transitions are excluded from global behaviours, so on
                    // activation its stop-immediate global is not applied.
                    TransitionManager.GetSound(references.vileThemeMusic, false, false, false, false)
                              .SetTransitionBehaviour(AudioTransitionState.Creature_ManipulatorDeactivated, AudioTransitionBehaviour.FadeInto(() => AmbientSoundGuid))
                              .SetTransitionBehaviour(AudioTransitionState.Game_Paused, doNothing)
                              .SetTransitionBehaviour(AudioTransitionState.Game_UnPaused, doNothing)
                              .SetGlobalBehaviour(stopImmediate);
          }

          private void OnModulesInitialized(){
                    // Subscribing here rather than in Awake waits until the event bus module
                    // exists.
                    TransitionManager.InitiateGameEvents();
          }

          private void OnDestroy(){
          }

          public EventInstance? PlayOneShot(EventReference reference, Vector3 position = default){
                    // Played and released like a one-shot, but handed back so the caller can stop
                    // it early.
                    EventInstance instance = RuntimeManager.CreateInstance(reference);
                    instance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
                    instance.start();
                    instance.release();
                    return instance;
          }

          /// <summary>
          /// A null reference is ignored. The slot replays the new event only if, when the old
          /// event finishes, the last transition is one of the three listed states.
          /// </summary>
          public void SetAmbientMusic(EventReference eventRef, bool instant = false){
                    if (eventRef.IsNull) return;

                    TransitionManager.SwitchSound(AmbientSoundGuid, eventRef, instant, AudioTransitionState.Creature_ManipulatorDeactivated, AudioTransitionState.Game_UnPaused, AudioTransitionState.Game_Morning);
          }

          /// <summary>
          /// The coroutine belongs to this manager, so it stops if the manager's GameObject is
          /// disabled or destroyed.
          /// </summary>
          public void OnAudioComplete(EventInstance audioInstance, Action onComplete){
                    StartCoroutine(E_CheckComplete(audioInstance, onComplete));
          }
          
          /// <summary>
          /// Polls once per frame until playback reports STOPPED or the instance is no longer
          /// valid. An instance that never stops keeps this coroutine running.
          /// </summary>
          private IEnumerator E_CheckComplete(EventInstance audioInstance, Action onComplete){
                    PLAYBACK_STATE state;
                    
                    while (true){
                              // The check runs before the first yield, so an instance that is
                              // already stopped invokes the callback inside the same
                              // OnAudioComplete call.
                              if (audioInstance.getPlaybackState(out state) != FMOD.RESULT.OK || state == PLAYBACK_STATE.STOPPED) break;
                              
                              yield return null;
                    }
                    
                    onComplete?.Invoke();
          }
}

public class AudioTransitionController : MonoBehaviour{
          private void Start(){
          }


          private void Update(){
          }
}
