/*
 * After a randomized delay of around ten seconds, adds a GravityAnimation component to each office
 * furniture item whose key is listed in the provider's furniture array. Hide stops levitation on
 * every added animation that still exists and cancels the delay if it has not fired.
 */
using System.Linq;
using TrustYourDoctor.Core.OfficeVisuals;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/GravityAnomaly")]
    public class GravityAnomaly : AnomalyProvider
    {
        /// <summary>
        /// Keys are compared exactly with the office furniture keys; only matching items get an
        /// animation, and an empty array selects nothing.
        /// </summary>
        [SerializeField]
        string[] furniture;
        public override AnomalyController GetAnomalyController() => new Controller(this);

        private class Controller : AnomalyController
        {
            GravityAnimation[] gravityAnimations;

            Coroutine wait;

            public Controller(AnomalyProvider root) : base(root)
            {
            }

            public override void BeginActivationProcess(System.Action<AnomalyEndResult> onComplete)
            {
                this.wait = Singleton<GameModuleManager>.Instance.DoAfterTime(
                    MathExtensions.RandomAround(10f, 0.2f)
                    , Begin);
            }

            void Begin()
            {
                wait = null;
                var furnitureList = GameModulesHandler.GameModules.GetModule<OfficeVisualsGameModule>().furniture;
                // A key with no matching furniture gives null through the ?. chain and is filtered
                // out by Where; only the first item with a given key is used.
                gravityAnimations = ((GravityAnomaly)BoundProvider).furniture
                        .Select(f => furnitureList.FirstOrDefault(furniture => furniture.Key == f)?.Main.AddComponent<GravityAnimation>())
                        .Where(a => a)
                        .ToArray();

            }

            public override void Hide()
            {
                if (!gravityAnimations.IsNullOrEmpty())
                {
                    foreach (var gravitaion in gravityAnimations)
                    {
                        // The Unity bool check skips components that have been destroyed since
                        // Begin.
                        if (gravitaion)
                            gravitaion.StopLevitation();
                    }
                }

                if(wait != null && Singleton<GameModuleManager>.Instance)
                    Singleton<GameModuleManager>.Instance.StopCoroutine(wait);
            }

            public override void Interrupt()
            {
                Hide();
            }
        }
    }
}
