/*
 * Shows a candle burning down by sliding its melting part between two points. Init reads the full
 * burn time for the current lighting type from the lighting module, and Update positions the part
 * from the presenter's remaining Duration while the light is on. Switching also plays the on or
 * off sound.
 */
using System.Linq;
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Lighting
{
    public class CandleToolView : LightingToolView
    {
        [SerializeField] private Transform meltingPart;
        [SerializeField] private Transform startMeltingPoint;
        [SerializeField] private Transform endMeltingPoint;

        [Space(10)]
        [SerializeField] private FMODUnity.EventReference turnOnSound;
        [SerializeField] private FMODUnity.EventReference turnOffSound;
        private bool melting = false;

        private bool _firstSoundSkip = false;

        private float maxTime = 0;
        public override void Init(LightingToolPresenter presenter)
        {
            base.Init(presenter);
            var lightingModule = GameModulesHandler.GameModules.GetModule<LightingGameModule>();
            // First throws when no data entry matches the current type, so every candle type needs
            // an entry.
            maxTime = lightingModule.LightingToolsData.First(d => d.type == lightingModule.CurrentLighting.Type).duration;
            InitMelting();
        }

        public override void InitLightState(bool isOn)
        {
            base.InitLightState(isOn);
            melting = isOn;
        }

        public override void UpdateLightState(bool isOn)
        {
            base.UpdateLightState(isOn);
            melting = isOn;
            
            if (isOn)
                AudioManager.instance.PlayOneShot(turnOnSound, transform.position);
            else 
                AudioManager.instance.PlayOneShot(turnOffSound, transform.position);
        }

        private void InitMelting()
        {
            meltingPart.position = startMeltingPoint.position;
            melting = true;
        }
        private void Update()
        {
            if (melting) Melt();
        }

        /// <summary>
        /// t is remaining over full duration: with maxTime 100 and Duration 25 the part sits a
        /// quarter of the way from the end point toward the start point.
        /// </summary>
        private void Melt()
        {
            var t = presenter.Duration / maxTime;
            meltingPart.position = Vector3.Lerp(endMeltingPoint.transform.position, startMeltingPoint.transform.position, t);
        }
    }
}
