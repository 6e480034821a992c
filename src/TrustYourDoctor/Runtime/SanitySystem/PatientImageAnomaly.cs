/*
 * Replaces the patient picture on the medicine card with a configured sprite, waiting until the
 * card is placed if needed. It restores the original picture when hidden or interrupted. Success
 * is reported only after the swap has happened.
 */
using System;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Runtime.MedicineCard;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/PatientImageAnomalyProvider")]
    public class PatientImageAnomaly : AnomalyProvider
    {
        [SerializeField] private Sprite anomalySprite;
        
        public override AnomalyController GetAnomalyController() => new Controller(this);
        
        private class Controller : AnomalyController
        {
            private Sprite cachedPatientSpr;
            private Action<AnomalyEndResult> onComplete;
            private Coroutine awaiter;
            
            public Controller(AnomalyProvider root) : base(root)
            {
                
            }

            public override void BeginActivationProcess(Action<AnomalyEndResult> onComplete)
            {
                this.onComplete = onComplete;
                if (Singleton<MedicineCardView>.Instance.IsPlaced)
                {
                    BeginAnomaly();
                    return;
                }

                // If the card isn't placed yet, a coroutine on the manager waits until it is and
                // then runs BeginAnomaly.
                awaiter = Singleton<GameModuleManager>.Instance.DoAfterConditionIsTrue(
                    () => Singleton<MedicineCardView>.Instance.IsPlaced, BeginAnomaly);
            }

            private void BeginAnomaly()
            {
                // The current sprite is kept so that End can put it back.
                cachedPatientSpr = Singleton<MedicineCardView>.Instance.PatientSprite;
                Singleton<MedicineCardView>.Instance.PatientSprite = (BoundProvider as PatientImageAnomaly).anomalySprite;
                
                onComplete?.Invoke(AnomalyEndResult.Success);
            }

            private void End()
            {
                // If the swap never happened, cachedPatientSpr is null and the card's sprite is
                // left alone.
                if (cachedPatientSpr != null)
                    Singleton<MedicineCardView>.Instance.PatientSprite = cachedPatientSpr;

                // Stops a wait that is still running, so the swap can't happen after the anomaly
                // was hidden.
                if(awaiter != null)
                    Singleton<GameModuleManager>.Instance?.StopCoroutine(awaiter);
            }

            public override void Interrupt()
            {
                End();
            }

            public override void Hide()
            {
                End();
            }
        }
    }
}
