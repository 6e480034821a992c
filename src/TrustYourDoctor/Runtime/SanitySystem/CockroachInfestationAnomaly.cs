/*
 * Starts a cockroach infestation in the office after a randomized delay of about eight seconds,
 * run as a coroutine on the GameModuleManager singleton. The completion callback is stored so that
 * Hide can report Failed if the anomaly is stopped before the delay runs out. Hide also stops the
 * coroutine and ends the infestation.
 */
using MiteZa.GameModules;
using MiteZa.Extensions;
using TrustYourDoctor.Core.OfficeVisuals;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;
using MiteZa.Core;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/CockroachInfestation")]
    public class CockroachInfestationAnomaly : AnomalyProvider
    {
        public override AnomalyController GetAnomalyController() => new Controller(this);
        
        private class Controller : AnomalyController
        {
            private Coroutine wait;
            /// <summary>
            /// Held until the delay fires and cleared there, so a later Hide does not report a
            /// second result.
            /// </summary>
            private System.Action<AnomalyEndResult> onComplete;

            public Controller(AnomalyProvider root) : base(root)
            {
            }

            public override void BeginActivationProcess(System.Action<AnomalyEndResult> onComplete)
            {
                this.onComplete = onComplete;
    this.wait = 
        Singleton<GameModuleManager>.Instance.DoAfterTime(
            MathExtensions.RandomAround(8f, 0.2f)
            , () =>
                  {
                      onComplete?.Invoke(AnomalyEndResult.Success);
                      this.onComplete = null;    
           
    
                      GameModulesHandler.GameModules.GetModule<OfficeVisualsGameModule>().infestationManager.BeginInfestation();
                  });
            }

            public override void Interrupt()
            {
                Hide();
            }

            public override void Hide()
            {
                // The Unity bool check on the singleton skips StopCoroutine once the manager has
                // been destroyed.
                if(wait != null && Singleton<GameModuleManager>.Instance)
                    Singleton<GameModuleManager>.Instance.StopCoroutine(wait);
                wait = null;
                
                // If the delay already fired, onComplete was set to null there and nothing is
                // reported here.
                this.onComplete?.Invoke(Core.SanitySystem.AnomalyEndResult.Failed);

                
                GameModulesHandler.GameModules.GetModule<OfficeVisualsGameModule>().infestationManager.EndInfestation();
            }
        }
    }
}
