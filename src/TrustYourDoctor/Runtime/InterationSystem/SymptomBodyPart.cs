/*
 * A symptom drop target on a body part that switches its own GameObject on and off from the light
 * state and the patient's clothing state. Begin subscribes to the light-switch and light-finished
 * events and to the visitor's visibility changes, and Release removes these handlers. The part is
 * active only while the light is on and the part should show. Parts marked onlyVisibleUnderCloth
 * also need the Naked visibility state. Clicks reach listeners through OnClick.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.Minigames;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Minigames.Stethoscope;
using UnityEngine;

namespace TrustYourDoctor.Runtime.InterationSystem
{
    public class SymptomBodyPart : DropTarget, IInteractionEventReceiver
    {
        [field: SerializeField]
        public string BodyPart { get; set; }

        [SerializeField] private BodyPartHighlighter highlighter;
        public BodyPartHighlighter Highlighter => highlighter;
        [NonSerialized] public Symptom assignedSymptom;

        [SerializeField] private bool onlyVisibleUnderCloth;
        public bool UnderCloth => onlyVisibleUnderCloth;

        public bool canMagnifyBodypart = false;

        public bool Shown { get; private set; }

        public Action OnClick;

        #region INTERFACE

        public void MouseDown()
        {

        }

        public void MouseUp()
        {

        }

        #endregion

        #region RUNTIME

        public void Begin()
        {
            // The Shown guard makes repeat calls to Begin do nothing, so handlers are not added
            // twice.
            if(Shown) return;
            Shown = true;

            var events = GameModulesHandler.GameModules.GetModule<EventGameModule>().LightingEventBus;
            events.OnLightSwitch += LightStateChanged;
            events.OnLightFinished += LightIsOver;

            // Visibility updates are subscribed only when the visitor of the outside process is a
            // CharacterModel.
            if (GameModulesHandler.GameModules.GetModule<VisitorModule>()
                .TryGetOutsideProcess<VisitorProcess>(out var process))
            {
                if (process.Visitor is CharacterModel pm)
                {
                    pm.OnVisibilityStateChanged += VisibilityChanged;
                }
            }
        }

        public void Release()
        {
            // TryGetModule lets teardown run safely when the event module no longer exists.
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var events))
            {
                var lightingEvents = events.LightingEventBus;

                lightingEvents.OnLightSwitch -= LightStateChanged;
                lightingEvents.OnLightFinished -= LightIsOver;   
                
                if (GameModulesHandler.GameModules.GetModule<VisitorModule>()
                    .TryGetInsideProcess<VisitorProcess>(out var process))
                {
                    if (process.Visitor is CharacterModel pm)
                    {
                        pm.OnVisibilityStateChanged -= VisibilityChanged;
                    }
                }
            }
        }

        /// <summary>
        /// The light finishing is handled as the light being switched off.
        /// </summary>
        private void LightIsOver()
        {
            LightStateChanged(false);
        }

        private void LightStateChanged(bool isOn)
        {
            // Parts not hidden by clothing only need the light to be on.
            if (!onlyVisibleUnderCloth)
            {
                UpdateSymptomVisibility(isOn, true);
                return;
            }

            // With no inside visitor process, or a visitor that is not a PatientModel, the current
            // activity is left unchanged.
            if (!GameModulesHandler.GameModules.GetModule<VisitorModule>()
                .TryGetInsideProcess<VisitorProcess>(out var process) ||
                process.Visitor is not PatientModel pm) return;

            UpdateSymptomVisibility(isOn, pm.VisibilityState == CharacterView.VisibilityState.Naked);
        }

        private void UpdateSymptomVisibility(bool lightOn, bool shouldShow)
        {
            // Reading gameObject throws if this component was destroyed while still subscribed.
            // The catch logs the error instead of letting it reach the event raiser.
            try
            {
                gameObject.SetActive(lightOn & shouldShow);
            }
            catch (Exception e)
            {
                Debug.LogError($"Missing ref from {GetHashCode()}");
                Debug.LogError(e);
            }
        }

        private void VisibilityChanged(CharacterView.VisibilityState visibility)
        {
            // Naked always shows the part, Character shows it only when it is not under cloth, and
            // any other state hides it. The result is then combined with the communal light state.
            var value = visibility switch
            {
                CharacterView.VisibilityState.Naked => true,
                CharacterView.VisibilityState.Character => !onlyVisibleUnderCloth,
                _ => false
            };

            UpdateSymptomVisibility(GameModulesHandler.GameModules.GetModule<LightingGameModule>().GetCommunalState, value);
        }

        public void MouseUpOnThis()
        {
            OnClick?.Invoke();
        }

        #endregion
    }
}
