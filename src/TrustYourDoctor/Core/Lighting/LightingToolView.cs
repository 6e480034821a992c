/*
 * Renders a light source and turns clicks into switch requests for its presenter. Init stores each
 * light's authored intensity, which later serves as the "on" value. InitLightState applies a state
 * at once, while UpdateLightState fades the lights over 0.5 s. Both toggle the particles, extra
 * objects and emission keyword.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using UnityEngine;

namespace TrustYourDoctor.Core.Lighting
{
    public class LightingToolView : MonoBehaviour, IDartsRaycastClickListener, IInteractable,
        IDartsRaycastMouseEnterListener, IDartsRaycastMouseExitListener
    {
        [SerializeField] private ParticleSystem particleSystem;
        [SerializeField] private Renderer lampRenderer;
        [SerializeField] protected FMODUnity.EventReference placedSound;
        [SerializeField] private List<Light> lights = new ();
        [SerializeField] private GameObject[] deps;

        /// <summary>
        /// Filled in Init; until then any state call that reads it throws KeyNotFoundException.
        /// </summary>
        private Dictionary<Light, float> _intensitiesData = new ();
        private float _switchDuration = 0.5f;

        ParticleSystem.EmissionModule emissionModule;

        protected LightingToolPresenter presenter;

        private void Start()
        {
            emissionModule = particleSystem.emission;
        }

        public virtual void Init(LightingToolPresenter presenter)
        {
            this.presenter = presenter;

            AudioManager.instance.PlayOneShot(placedSound, transform.position);
            // Dictionary.Add throws on a repeated key, so Init must run once per view.
            lights.ForEach(l => { _intensitiesData.Add(l, l.intensity); });
        }

        /// <summary>
        /// Runs in the editor, so the serialized list always mirrors the current child lights.
        /// </summary>
        private void OnValidate()
        {
            lights = GetComponentsInChildren<Light>().ToList();
        }

        public void MouseClick()
        {
            TrySwitch();
        }

        public void TrySwitch()
        {
            presenter.TrySwitch();
        }

        /// <summary>
        /// The fades set the GameObject as their tween target, so this kills any fade still
        /// running.
        /// </summary>
        private void OnDestroy()
        {
            DOTween.Kill(this.gameObject);
        }

        public virtual void InitLightState(bool isOn)
        {
            foreach (var l in lights)
            {
                var targetIntensity = isOn ? _intensitiesData[l] : 0;
                l.intensity = targetIntensity;
            }

            particleSystem.gameObject.SetActive(isOn);
            foreach (var value in deps)
            {
                value.SetActive(isOn);
            }

            if (lampRenderer)
            {
                if (isOn)
                    lampRenderer.material.EnableKeyword("_EMISSION");
                else
                    lampRenderer.material.DisableKeyword("_EMISSION");
            }
        }

        public virtual void UpdateLightState(bool isOn)
        {
            foreach (var l in lights)
                l.DOIntensity(isOn ? _intensitiesData[l] : 0, _switchDuration).SetTarget(gameObject);

            particleSystem.gameObject.SetActive(isOn);
            foreach (var value in deps)
            {
                value.SetActive(isOn);
            }

            if (lampRenderer)
            {
                if (isOn)
                    lampRenderer.material.EnableKeyword("_EMISSION");
                else
                    lampRenderer.material.DisableKeyword("_EMISSION");
            }
        }

        public void SwitchParticles(bool turnOn)
        {
            var targetValue = turnOn ? 10 : 0;
            // Fades the emission rate to 10 or 0 over the same 0.5 s as the lights.
            DOTween.To(() => emissionModule.rateOverTime.constant, SetEmissionRate, targetValue, _switchDuration);
        }

        /// <summary>
        /// rateOverTime is a struct copy, so it has to be edited and assigned back for the change
        /// to take effect.
        /// </summary>
        private void SetEmissionRate(float rate)
        {
            var rateModule = emissionModule.rateOverTime;
            rateModule.constant = rate;
            emissionModule.rateOverTime = rateModule;
        }

        [field: SerializeField] public InteractionType InteractionType { get; set; }

        /// <summary>
        /// The cursor and interaction system see the light as interactable only while the model can
        /// switch.
        /// </summary>
        public bool CanInteract() => presenter.IsSwitchable();

        public void MouseExit()
        {
            GameModulesHandler.GlobalModules.GetModule<CursorModule>()
                .CancelCursor(this);
        }

        public void MouseEnter()
        {
            GameModulesHandler.GlobalModules.GetModule<CursorModule>()
                .AddCursor(this);
        }
    }
}
