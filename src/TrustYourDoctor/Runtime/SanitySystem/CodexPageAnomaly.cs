/*
 * Makes selected illness codex pages play their anomaly. Activation collects the page views that
 * implement IAnomalyPage, filtered by the provider's pages suffixes. It starts them at once or, if
 * the camera is focused on the book, waits until the focus moves away. Success is reported when
 * the pages begin, and Hide and Interrupt both stop the waiting coroutine and end every selected
 * page.
 */
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using System.Linq;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/CodexPageAnomalyProvider")]
    public class CodexPageAnomaly : AnomalyProvider
    {
        /// <summary>
        /// Suffixes matched with EndsWith against each codex page's context key; null or empty
        /// makes every page eligible.
        /// </summary>
        [SerializeField]
        string[] pages = null;

        public override AnomalyController GetAnomalyController() => new Controller(this);

        private class Controller : AnomalyController
        {
            IAnomalyPage[] anomalyPages;
            Coroutine lookRoutine;

            System.Action<AnomalyEndResult> onComplete;

            public Controller(AnomalyProvider root) : base(root)
            {

            }

            public override void BeginActivationProcess(System.Action<AnomalyEndResult> onComplete)
            {
                var anomalyPages = (BoundProvider as CodexPageAnomaly).pages;

                var illnessCodex = MiteZa.GameModules.GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>();
                var skipFilter = anomalyPages.IsNullOrEmpty();
                // Example: with pages set to {"_A"}, a page keyed "Intro_A" is kept and "Intro_B"
                // is not; views that are not IAnomalyPage are dropped either way.
                this.anomalyPages = illnessCodex.codexPages
                    .Where(p => skipFilter || anomalyPages.Any(page => p.Value.pageContext.Key.EndsWith(page)))
                    .Select(p => p.Value.View)
                    .OfType<IAnomalyPage>()
                    .ToArray();

                Debug.Log(1);
                if (this.anomalyPages.IsNullOrEmpty())
                {
                    // With no matching pages, onComplete is neither stored nor called.
                    return;
                }
                Debug.Log(2);
                var cameraModule = MiteZa.GameModules.GameModulesHandler.GameModules.GetModule<CameraModule>();
                this.onComplete = onComplete;

                // Starting is deferred while the camera focus is on the book, so the pages never
                // switch while that view is active.
                if (cameraModule.CurrentFocusType == FixedCamera.FocusPointsType.Book)
                {
                    lookRoutine = Singleton<MiteZa.GameModules.GameModuleManager>.Instance.DoAfterConditionIsTrue(() => cameraModule.CurrentFocusType != FixedCamera.FocusPointsType.Book,
                        BeginAnomaly);
                }
                else
                {
                    BeginAnomaly();
                }
            }

            void End()
            {
                // Stopping the wait first keeps BeginAnomaly from running after the pages have
                // been ended.
                if(lookRoutine != null)
                    Singleton<MiteZa.GameModules.GameModuleManager>.Instance.StopCoroutine(lookRoutine);
                if (this.anomalyPages.IsNullOrEmpty())
                {
                    return;
                }
                foreach (var page in anomalyPages)
                {
                    page.EndAnomaly();
                }
            }

            void BeginAnomaly()
            {
                foreach (var page in anomalyPages)
                {
                    page.BeginAnomaly();
                }

                onComplete?.Invoke(AnomalyEndResult.Success);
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
