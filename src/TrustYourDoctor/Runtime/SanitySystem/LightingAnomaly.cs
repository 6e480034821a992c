/*
 * Makes the current office light blink off and on in a loop. After a delay of around delaySeconds
 * it switches the light off for around durationSeconds, then on again, and repeats, each step
 * scheduling the next through a coroutine on the GameModuleManager singleton. The loop ends when
 * Hide restores the light or when the current lighting becomes null. The end flag keeps End's
 * cleanup from running twice.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;
using MiteZa.Extensions;
using MiteZa.Core;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/LightingAnomalyProvider")]
    public class LightingAnomaly : AnomalyProvider
    {
        public override AnomalyController GetAnomalyController() => new Controller(this);

        [SerializeField]
        private float delaySeconds = 10;
        [SerializeField]
        private float durationSeconds = 10;

        private class Controller : AnomalyController
        {
            Coroutine coroutine;

            /// <summary>
            /// Both durations are drawn again on every cycle, so each off and on period varies.
            /// </summary>
            float WaitDuration => MathExtensions.RandomAround((BoundProvider as LightingAnomaly).delaySeconds, 0.2f);
            float PlayDuration => MathExtensions.RandomAround((BoundProvider as LightingAnomaly).durationSeconds, 0.2f);

            /// <summary>
            /// Starts true so that a Hide before a successful activation only turns the light on
            /// and stops nothing.
            /// </summary>
            bool end = true;

            public Controller(AnomalyProvider root) : base(root)
            {

            }

            public override void BeginActivationProcess(System.Action<AnomalyEndResult> onComplete)
            {
                // With no current light there is nothing to blink, so activation returns without
                // calling onComplete.
                if (GameModulesHandler.GameModules.GetModule<LightingGameModule>().CurrentLighting == null)
                {
                    return;
                }
                // Cleared only here, after the lighting check, so End has work to do only once a
                // loop is running.
                end = false;

                Wait();

                onComplete?.Invoke(AnomalyEndResult.Success);
            }

            void Wait()
            {
                coroutine = Singleton<GameModuleManager>.Instance.DoAfterTime(WaitDuration, HideLight);
            }

            void HideLight()
            {
                if (!SetActiveLight(false))
                {
                    return;
                }

                coroutine = Singleton<GameModuleManager>.Instance.DoAfterTime(PlayDuration, ShowLight);
            }

            void ShowLight()
            {
                if (!SetActiveLight(true))
                {
                    return;
                }

                Wait();
            }

            /// <summary>
            /// Returns false and ends the loop if the light has gone, so the caller schedules
            /// nothing more.
            /// </summary>
            bool SetActiveLight(bool active)
            {
                var lighting = GameModulesHandler.GameModules.GetModule<LightingGameModule>().CurrentLighting;
                if (lighting == null)
                {
                    End();
                    return false;
                }
                lighting.IsOn = active;
                if (lighting is Candle c)
                {
                    // A Candle is also marked blocked while it is off and unblocked when it is on.
                    c.blocked = !active;
                }
                return true;
            }

            public override void Interrupt()
            {
                Hide();
            }

            public override void Hide()
            {
                var lighting = GameModulesHandler.GameModules.GetModule<LightingGameModule>().CurrentLighting;
                if (lighting != null)
                {
                    lighting.IsOn = true;
                    if (lighting is Candle c)
                    {
                        c.blocked = false;
                    }
                }
                End();
            }

            void End()
            {
                if (end)
                    return;
                end = true;

                if (coroutine != null)
                    Singleton<GameModuleManager>.Instance?.StopCoroutine(coroutine);
            }
        }
    }
}
