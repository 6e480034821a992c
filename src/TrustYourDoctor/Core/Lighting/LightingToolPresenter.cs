/*
 * Connects the current lighting model to its scene view. Awake finds the view and the model,
 * subscribes to the lighting event bus, then initializes the view and its starting state; any
 * missing piece makes it destroy itself. Update ticks the model every frame, which is what burns
 * candles down. Clicks from the view come back through TrySwitch.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Core.Lighting
{
    public class LightingToolPresenter : MonoBehaviour
    {
        private void Awake()
        {
            if (view == null)
            {
                view = GetComponent<LightingToolView>();
            }

            if (!view)
            {
                Destroy(this);
                return;
            }

            // Without the lighting module there is no model, so the presenter removes itself.
            if (!GameModulesHandler.GameModules.TryGetModule<LightingGameModule>(out var lightingGameModule))
            {
                Destroy(this);
                return;
            }

            _model = lightingGameModule.CurrentLighting;
            if (_model == null)
            {
                Destroy(this);
                return;
            }

            var lightingEventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>().LightingEventBus;
            lightingEventBus.OnLightSwitch += HandleLightStateChanged;
            lightingEventBus.OnLightFinished += HandleLightingOver;
            // Init must come before InitLightState, because Init records the light intensities
            // that InitLightState reads.
            view.Init(this);
            view.InitLightState(lightingGameModule.GetCommunalState);
        }

        /// <summary>
        /// Destroys the whole object, view included, not just this component.
        /// </summary>
        private void HandleLightingOver()
        {
            Destroy(gameObject);
        }

        private void HandleLightStateChanged(bool isOn)
        {
            view.UpdateLightState(isOn);
        }

        /// <summary>
        /// The event module may already be gone during teardown, so unsubscribing is conditional;
        /// the model is disposed either way, which detaches candle event handlers.
        /// </summary>
        private void OnDestroy()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var lightingEventBus))
            {
                var eventBus = lightingEventBus.LightingEventBus;
                eventBus.OnLightSwitch -= HandleLightStateChanged;
                eventBus.OnLightFinished -= HandleLightingOver;
            }

            _model?.Dispose();
        }

        private void Update()
        {
            _model?.Tick();
        }

        /// <summary>
        /// A burnt-out or blocked model ignores the click.
        /// </summary>
        public void TrySwitch()
        {
            if (_model.CanSwitch)
                _model.Switch();
        }

        public bool IsSwitchable()
        {
            return _model.CanSwitch;
        }

        public float Duration => _model.Duration;
        [SerializeField] private LightingToolView view;
        private LightingTool _model;
    }
}
