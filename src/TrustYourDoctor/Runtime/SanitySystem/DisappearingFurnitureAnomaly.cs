/*
 * Attaches a FurnitureAnomalyView to each office furniture item whose key is listed in
 * furnitureTargets, or to every item when that list is null or empty. The views drive the effect
 * themselves, and the first view that raises onAnomaly reports success. Hide resets and destroys
 * every added view.
 */
using MiteZa.Extensions;
using MiteZa.GameModules;
using System.Linq;
using TrustYourDoctor.Core.OfficeVisuals;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Runtime.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/FurnitureAnomalyProvider")]
    public class DisappearingFurnitureAnomaly : AnomalyProvider
    {
        [SerializeField]
        private string[] furnitureTargets;
        public override AnomalyController GetAnomalyController() => new Controller(this);

        private class Controller : AnomalyController
        {
            private FurnitureAnomalyView[] viewControllers;

            public Controller(AnomalyProvider root) : base(root)
            {
            }

            public override void BeginActivationProcess(System.Action<AnomalyEndResult> onComplete)
            {
                var keys = (BoundProvider as DisappearingFurnitureAnomaly).furnitureTargets;
                var filtered = !keys.IsNullOrEmpty();

                // Shared by all the views' callbacks, so onComplete is called once even when
                // several items trigger.
                var notified = false;
                viewControllers = MiteZa.GameModules.GameModulesHandler.GameModules.GetModule<OfficeVisualsGameModule>().furniture
                    .Where(f => !filtered || keys.Contains(f.Key))
                    .Select(f =>
                    {
                        // The component goes on the item's Main object, while target points at the
                        // furniture's own gameObject.
                        var c = f.Main.AddComponent<FurnitureAnomalyView>();
                        c.onAnomaly = () =>
                        {
                            if (!notified)
                            {
                                notified = true;

                                onComplete?.Invoke(AnomalyEndResult.Success);
                            }
                        };
                        c.target = f.gameObject;
                        return c;
                    })
                    .ToArray();
            }

            public override void Interrupt()
            {
                Hide();
            }

            public override void Hide()
            {
                // Covers Hide before activation or a second Hide, since the array is nulled at the
                // end.
                if (viewControllers.IsNullOrEmpty()) { return; }
                foreach (var view in viewControllers)
                {
                    view.ResetView();

                    // ResetView runs before Destroy so the furniture is restored while the
                    // component still exists; Unity defers the actual destruction to the end of
                    // the frame.
                    Object.Destroy(view);
                }
                viewControllers = null;
            }
        }
    }
}
