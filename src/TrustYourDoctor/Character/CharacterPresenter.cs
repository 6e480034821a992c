/*
 * Connects a character's model to its view, turning arrival, departure and visibility changes from
 * the model, light switches from the lighting event bus, and score changes from a patient's
 * treatment model into calls on the view. Init wires all of these plus one dialogue presenter per
 * viewport found on the view. InitAsSecondary skips arrival, leave, visibility and dialogue
 * wiring, so dialoguePresenters stays null for such characters. A treatment score of -3 or lower
 * starts a death sequence: a possession-driven death for a final-level fishman, otherwise a killer
 * eating animation when the killer creature demands a sacrifice. Dispose undoes the model,
 * lighting and score subscriptions and disposes the dialogue presenters.
 */
using MiteZa.Extensions;
using FMODUnity;
using TrustYourDoctor.Core;
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.NewDialogueSystem;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Possession;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.Creatures;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Level;
using UnityEngine;
using UnityEngine.Events;
using FishmanView = TrustYourDoctor.Runtime.Creatures.FishmanView;

namespace TrustYourDoctor.Character
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using MiteZa.Core;
    using MiteZa.GameModules;
    using MiteZa.TrustYourDoctor.Core.TreatmentGame;
    using DG.Tweening;
    using Evdevel.Extensions;

    public class CharacterPresenter : IDisposable
    {
        private readonly CharacterModel _model;
        private readonly CharacterView _view;
        /// <summary>
        /// Set once by DetermineFishman. It is true only for a fishman at transform level 3, and it
        /// picks the fishman death in ScoreChanged and the fishman back silhouette in the view.
        /// </summary>
        private bool _isFinalLevelFishman;
        /// <summary>
        /// Becomes true when the fishman event bus reports this character healed; nothing here sets
        /// it back to false.
        /// </summary>
        private bool _fishmanHealed;

        /// <summary>
        /// Keyed by each presenter's Viewport. Only InitDialogues builds it, so it is null after
        /// InitAsSecondary, which the visibility and hide handlers check for.
        /// </summary>
        private Dictionary<string, DialoguePresenter> dialoguePresenters;

        /// <summary>
        /// Returns null when no presenter is registered for that viewport.
        /// </summary>
        public DialoguePresenter GetDialoguePresenter(string viewport)
        {
            return !dialoguePresenters.TryGetValue(viewport, out var presenter) ? null : presenter;
        }

        public CharacterModel Model => _model;

        public CharacterPresenter(CharacterModel argModel, CharacterView argView)
        {
            _model = argModel;
            _view = argView;
        }

        public bool IsFullFishman => _isFinalLevelFishman;
        public bool IsFishmanHealed => _fishmanHealed;

        /// <summary>
        /// AddDeathEvents comes first so the AnimationEventPropagation component is on the animator
        /// object before DoKillerEatingAnimation looks it up later.
        /// </summary>
        public void Init()
        {
            AddDeathEvents();
            DetermineFishman();
            _model.OnArrive += OnArrive;
            _model.OnLeave += OnLeave;
            _model.OnVisibilityStateChanged += OnVisibilityChanged;
            BeginLightingEvents();
            InitDialogues();

            // Models that are not patients get no symptom or score wiring. The current score is
            // pushed to the view at once, so the animator does not have to wait for the first
            // change.
            if (_model is IPatient patient)
            {
                var treatmentModel = patient.TreatmentModel;
                foreach (var symptom in treatmentModel.Illness.symptoms)
                {
                    AddSymptom(symptom);
                }

                _view.SetTreatmentScore(treatmentModel.TreatmentScore);
                treatmentModel.OnScoreChanged += ScoreChanged;
            }
        }

        /// <summary>
        /// Sets up a character with death events, fishman state, lighting and treatment only.
        /// Without dialogue wiring, OnVisibilityChanged and OnDialogueHide return early on the null
        /// dictionary.
        /// </summary>
        public void InitAsSecondary()
        {
            AddDeathEvents();
            DetermineFishman();
            BeginLightingEvents();

            if (_model is IPatient patient)
            {
                var treatmentModel = patient.TreatmentModel;
                foreach (var symptom in treatmentModel.Illness.symptoms)
                {
                    AddSymptom(symptom);
                }

                _view.SetTreatmentScore(treatmentModel.TreatmentScore);
                treatmentModel.OnScoreChanged += ScoreChanged;
            }
        }

        /// <summary>
        /// Removing model handlers that InitAsSecondary never added is harmless, because removing a
        /// delegate that is not subscribed does nothing.
        /// </summary>
        public void Dispose()
        {
            _model.OnArrive -= OnArrive;
            _model.OnLeave -= OnLeave;
            _model.OnVisibilityStateChanged -= OnVisibilityChanged;

            TerminateLightingEvents();

            if (_model is IPatient patient)
            {
                patient.TreatmentModel.OnScoreChanged -= ScoreChanged;
            }

            DisposeDialogues();
        }

        /// <summary>
        /// Each presenter is initialized before its Viewport is read. One with a null viewport is
        /// disposed and dropped, and a second presenter with the same viewport makes Dictionary.Add
        /// throw.
        /// </summary>
        private void InitDialogues()
        {
            DialoguePresenter[] presenters = _view.GetComponents<DialoguePresenter>();

            dialoguePresenters = new Dictionary<string, DialoguePresenter>(presenters.Length);
            foreach (var presenter in presenters)
            {
                presenter.Initialize(this, _model);
                var viewport = presenter.Viewport;

                if (viewport == null)
                {
                    presenter.Dispose();
                    continue;
                }

                dialoguePresenters.Add(viewport, presenter);
            }

            _model.DialogueModel.OnHide += OnDialogueHide;
        }

        /// <summary>
        /// Skips the loop when no presenters were collected, as for secondary characters.
        /// </summary>
        private void DisposeDialogues()
        {
            if (!dialoguePresenters.IsNullOrEmpty())
            {
                foreach (var presenter in dialoguePresenters.Values)
                {
                    presenter.Dispose();
                }
            }
        }

        /// <summary>
        /// Reuses the AnimationEventPropagation on the animator object, or adds one with a fresh
        /// UnityEvent. Its unnamed event marks the end of the death animation. Each named event is
        /// ensured before its callback is added, and plays the fall, hurt or ghost sound at the
        /// character's position.
        /// </summary>
        private void AddDeathEvents()
        {
            if (!_view.CharacterAnimator.gameObject.TryGetComponent(out AnimationEventPropagation sEvents))
            {
                sEvents = _view.CharacterAnimator.gameObject.AddComponent<AnimationEventPropagation>();
                sEvents.@event = new UnityEvent();
            }

            sEvents.@event.AddListener(A_OnDeathAnimEnd);

            sEvents.EnsureEvent("CharacterFell");
            sEvents.EnsureEvent("DeathSound");
            sEvents.EnsureEvent("GhostRise");

            sEvents.AddNamedCallback("CharacterFell",
                () => { AudioManager.instance.PlayOneShot(AudioManager.instance.references.fall, _view.transform.position); });

            sEvents.AddNamedCallback("DeathSound", PlayHurtSound);
            sEvents.AddNamedCallback("GhostRise",
                () => { AudioManager.instance.PlayOneShot(AudioManager.instance.references.ghost, _view.transform.position); });
        }

        private void DetermineFishman()
        {
            FishmanGameplayModule fishmanGameplayModule = GameModulesHandler.GameModules.GetModule<FishmanGameplayModule>();
            // For example, a fishman at transform level 2 gives false, so the view shows it as an
            // ordinary character.
            _isFinalLevelFishman = _model.IsFishman && fishmanGameplayModule.GetTransformLevel(_model.CharacterInfo) == 3;
            GameModulesHandler.GameModules.GetModule<EventGameModule>().FishmanEventBus.OnFishmanHealed += OnFishmanHealed;
        }

        /// <summary>
        /// Compares character info objects by reference, so only this character's own heal event
        /// counts.
        /// </summary>
        private void OnFishmanHealed(CharacterInfoObject fishmanChar)
        {
            if (fishmanChar == _model.CharacterInfo)
            {
                _fishmanHealed = true;
            }
        }

        private void PlayHurtSound()
        {
            FMODEventReference references = AudioManager.instance.references;

            // Fishman takes priority over gender. A female fishman still gets the fishman hurt
            // sound.
            var eventRef = _model.IsFishman
                ? references.fishmanHurt
                : _model.Gender == Gender.Female
                    ? references.womanHurt
                    : references.manHurt;

            AudioManager.instance.PlayOneShot(eventRef, _view.transform.position);
        }

        private void A_OnDeathAnimEnd()
        {
            _view.visuallyDead = true;
            _view.FadeOut(1.4f);
        }

        private void OnLightingStateChanged(bool isOn)
        {
            UpdateViewVisibility(_model.VisibilityState, isOn);
        }

        private void OnLightingIsOver()
        {
            UpdateViewVisibility(_model.VisibilityState, false);
        }


        /// <summary>
        /// The score is compared before it is shown. For example, -2.5 only updates the animator,
        /// while -3 starts a death sequence. A full fishman returns early without updating the
        /// score, but the killer branch falls through and still sets it.
        /// </summary>
        private void ScoreChanged(float argScore)
        {
            if (argScore <= -3)
            {
                if (IsFullFishman)
                {
                    GameModulesHandler.GameModules.GetModule<CreaturesModule>().GetCreatureInfo("Fishman", out var fishmanCreatureInfo);
                    _view.StartCoroutine(E_DoFishmanDeath(fishmanCreatureInfo));
                    return;
                }
                else if (GameModulesHandler.GameModules.GetModule<CreaturesModule>().TryGetCreature<KillerCreature>("Killer", out var killer))
                {
                    if (killer.DemandsSacrifice)
                    {
                        DoKillerEatingAnimation(killer.creatureInfo);
                    }
                }
            }

            _view.SetTreatmentScore(argScore);
        }

        /// <summary>
        /// Spawns the killer's possession prefab under the character but defers showing it. The
        /// CharacterFell animation event, which also plays the fall sound from AddDeathEvents,
        /// pauses the character animator and activates the killer object. The view is marked dead
        /// when the killer animation reports its end.
        /// </summary>
        private void DoKillerEatingAnimation(CreatureInfo killerCreatureInfo)
        {
            GameObject killerAnimPrefab = killerCreatureInfo.possessionPrefab;
            GameObject killerAnimObject = UnityEngine.Object.Instantiate(killerAnimPrefab, _view.transform);

            var killEatingAnimator = killerAnimObject.GetComponent<KillerEatingAnimation>();
            killEatingAnimator.RegisterOnAnimEndEvent(() => { _view.visuallyDead = true; });

            var unityAction = new UnityAction(() =>
            {
                _view.CharacterAnimator.speed = 0f; //Pause animation for dramatic effect 
                killerAnimObject.SetActive(true);
            });

            _view.CharacterAnimator.GetComponent<AnimationEventPropagation>().AddNamedCallback("CharacterFell", unityAction);
        }

        /// <summary>
        /// Waits for the possession transition to finish before it reads the possessing creature,
        /// which would not be ready earlier.
        /// </summary>
        private IEnumerator E_DoFishmanDeath(CreatureInfo creatureInfo)
        {
            var possessionModule = GameModulesHandler.GameModules.GetModule<PossessionModule>();
            possessionModule.StartPossession(creatureInfo);
            yield return new WaitWhile(() => possessionModule.isTransitioning);
            var fishmanView = possessionModule.PossesingCreatureObject.GetComponent<FishmanView>();
            Action OnFishmanDeathComplete = () =>
            {
                possessionModule.CutPossession();
                _view.visuallyDead = true;
            };
            // The end callback is registered before StartDeathAnim so it is in place when the
            // animation begins. Once it fires, possession is cut and the view is marked dead 1.5
            // seconds later.
            fishmanView.RegisterOnAnimEndEvent(() => { _view.DoAfterTime(1.5f, OnFishmanDeathComplete); });
            fishmanView.StartDeathAnim();
        }

        /// <summary>
        /// The score is set again in Character state because SetVisibility may just have
        /// reactivated the animator object.
        /// </summary>
        private void UpdateViewVisibility(CharacterView.VisibilityState argVisibility, bool isLit)
        {
            _view.SetVisibility(argVisibility, isLit);

            if (argVisibility == CharacterView.VisibilityState.Character)
            {
                if (_model is IPatient patient)
                {
                    _view.CharacterAnimator.SetFloat("Score", patient.TreatmentModel.TreatmentScore);
                }
            }
        }

        /// <summary>
        /// Renders the new state using the shared lighting state, then updates dialogue. Naked
        /// hides every dialogue. BackSilhouette leaves dialogue as it is. Every other state, None
        /// included, shows it.
        /// </summary>
        private void OnVisibilityChanged(CharacterView.VisibilityState argVisibility)
        {
            UpdateViewVisibility(argVisibility, GameModulesHandler.GameModules.GetModule<LightingGameModule>().GetCommunalState);

            if (dialoguePresenters == null)
            {
                return;
            }

            if (argVisibility == CharacterView.VisibilityState.Naked)
            {
                foreach (var presenter in dialoguePresenters.Values)
                {
                    presenter.HideDialogue();
                }
            }
            else if (argVisibility != CharacterView.VisibilityState.BackSilhouette)
            {
                foreach (var presenter in dialoguePresenters.Values)
                {
                    presenter.ShowDialogue();
                }
            }
        }

        private void OnDialogueHide()
        {
            if (dialoguePresenters == null)
            {
                return;
            }

            foreach (var presenter in dialoguePresenters.Values)
            {
                presenter.HideDialogue();
            }
        }

        /// <summary>
        /// Routes the change through the model rather than setting the view directly.
        /// </summary>
        public void SetVisibility(CharacterView.VisibilityState argVisibility)
        {
            _model.SetVisibilityState(argVisibility);
        }

        /// <summary>
        /// Reapplies the model's current state. CharacterView calls this after swapping character
        /// definitions.
        /// </summary>
        public void UpdateVisibility()
        {
            OnVisibilityChanged(_model.VisibilityState);
        }

        /// <summary>
        /// Null or destroyed symptom entries are skipped.
        /// </summary>
        private void AddSymptom(Symptom argSymptom)
        {
            if (argSymptom)
            {
                _view.SetSymptom(argSymptom);
            }
        }

        private void OnArrive()
        {
            _view.Arrive();
        }

        private void OnLeave()
        {
            _view.Leave();
        }

        /// <summary>
        /// Both handlers redraw visibility from the model. A light switch passes its on or off
        /// state, and the end of lighting counts as unlit.
        /// </summary>
        private void BeginLightingEvents()
        {
            var lightingEventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>().LightingEventBus;
            lightingEventBus.OnLightSwitch += OnLightingStateChanged;
            lightingEventBus.OnLightFinished += OnLightingIsOver;
        }

        private void TerminateLightingEvents()
        {
            // Uses TryGetModule because the event module may already be gone during teardown.
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventModule))
            {
                var lightingBus = eventModule.LightingEventBus;
                lightingBus.OnLightSwitch -= OnLightingStateChanged;
                lightingBus.OnLightFinished -= OnLightingIsOver;
            }
        }
    }
}
