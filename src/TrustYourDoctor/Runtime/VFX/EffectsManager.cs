/*
 * VfxPool plays one random effect that is not already running. EffectsManager is a singleton
 * holding the shared effects. When a visitor arrives and is a patient, it subscribes to that
 * patient's treatment score and plays the heal effect whenever the score reaches 3 or more. It
 * unsubscribes from visitor arrivals on teardown.
 */
using System;
using MiteZa.Core;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using DG.Tweening;
using MiteZa.Extensions;
using FMODUnity;
using TrustYourDoctor.Core.PatientAcceptance;

namespace TrustYourDoctor.Runtime.VFX
{
    [Serializable]
    public class VfxPool
    {
        [SerializeField] private VfxController[] effects;

        public void PlayRandom(Action onComplete = null)
        {
            // Picks randomly among the effects not playing. If all are busy nothing plays, and
            // onComplete is never called.
            var unPlayingEffect =  effects.RandomFirstOrDefault(e => e.IsPlaying == false);

            if (unPlayingEffect)
                unPlayingEffect.PlayEffect(onComplete);
        }
    }
    public class EffectsManager:Singleton<EffectsManager>
    {
        [SerializeField] public VfxPool tentancaleEatingEffects;
        [SerializeField] private VfxController healVfx;
        [SerializeField] public VfxController coinVfx;

        private void Start()
        {
            GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.VisitorArrived += OnVisitorArrived;
        }

        protected override void BeforeDestroy()
        {
            base.BeforeDestroy();
            // TryGetModule is used because the events module may already be gone during teardown.
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule))
            {
                eventGameModule.VisitorEventBus.VisitorArrived -= OnVisitorArrived;
            }
        }

        private void OnVisitorArrived(IVisitor argVisitor)
        {
            // Visitors that are not patients are ignored.
            if (argVisitor is not IPatient patient) return;
            patient.TreatmentModel.OnScoreChanged += OnPatientScoreChanged;
        }

        private void OnPatientScoreChanged(float argScore)
        {
            // For example, a score of 3 plays the heal effect and 2.9 does not.
            if(argScore >= 3)
                healVfx.PlayEffect();
        }
    }
}
