/*
 * Spawns the configured view prefab under the first world point named ClockFace. After a
 * randomized delay of around ten seconds it starts the view and reports success. Hide and
 * Interrupt stop a pending delay and end the view.
 */
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Landmarks;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/FaceOutOfClockAnomalyProvider")]
    public class FaceOutOfClockAnomaly : AnomalyProvider
    {
        [SerializeField]
        BasicSpawnedAnomalyView prefab = null;
        public override AnomalyController GetAnomalyController() => new Controller(this);

        private class Controller : AnomalyController
        {
            BasicSpawnedAnomalyView view;

            Coroutine coroutine;

            public Controller(AnomalyProvider root) : base(root)
            {
            }

            public override void BeginActivationProcess(System.Action<AnomalyEndResult> onComplete)
            {
                // Index 0 means the first point registered under that name is always used.
                Transform chosenPoint = WorldPoints.TryGetPoints("ClockFace")[0];
                // The view is instantiated right away, parented to the point, and only begins when
                // the delay fires.
                view = Object.Instantiate((BoundProvider as FaceOutOfClockAnomaly).prefab, chosenPoint);

                coroutine = Singleton<MiteZa.GameModules.GameModuleManager>.Instance.DoAfterTime(
                    MathExtensions.RandomAround(10f, 0.2f),
                    () =>
                    {
                        // Cleared first so a later Hide knows the delay is done and skips
                        // StopCoroutine.
                        coroutine = null;
                        view.Begin();
                        onComplete?.Invoke(AnomalyEndResult.Success);
                    });
            }

            public override void Hide()
            {
                if (coroutine != null && Singleton<MiteZa.GameModules.GameModuleManager>.Instance)
                    Singleton<MiteZa.GameModules.GameModuleManager>.Instance.StopCoroutine(coroutine);

                view.End();
            }

            public override void Interrupt()
            {
                Hide();
            }
        }
    }
}
