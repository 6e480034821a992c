/*
 * An anomaly asset that spawns a view prefab at a random world point for a key and lets the view's
 * visibility drive activation. GetAnomalyController instantiates the prefab as a child of that
 * point and asks the view for its controller. BeginActivationProcess hides the view and installs
 * an OnActivate callback, which the view fires when it leaves the camera or its patience timer
 * runs out. That callback runs the OnActivate hook, shows the view, clears itself so it fires only
 * once, and reports Success.
 */
using System;
using MiteZa.Extensions;
using TrustYourDoctor.Core.Landmarks;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/VisibilityBasedAnomalyProvider")]
    public class VisibilityAnomalyProvider : AnomalyProvider
    {
        [SerializeField] 
        protected VisibilityAnomalyView anomalyPrefab;

        [SerializeField] 
        protected string spawnPosKey;

        public override AnomalyController GetAnomalyController()
        {
            Transform[] spawnPoints = WorldPoints.TryGetPoints(spawnPosKey);
            // No points for the key means no anomaly: null is returned and nothing is spawned.
            if (spawnPoints.IsNullOrEmpty())
                return null;
            Transform point = spawnPoints.RandomElement();
            VisibilityAnomalyView visibilityAnomalyView = Object.Instantiate(anomalyPrefab, point);
            return visibilityAnomalyView.GetAnomalyController(this);
        }

        public class Controller : AnomalyController
        {
            protected readonly VisibilityAnomalyView anomalyView;

            public Controller(TrustYourDoctor.Core.SanitySystem.AnomalyProvider root, VisibilityAnomalyView anomalyView) : base(root)
            {
                this.anomalyView = anomalyView;
            }

            public override void BeginActivationProcess(Action<AnomalyEndResult> onComplete)
            {
                // The view is hidden first, so it appears only once the callback below fires.
                anomalyView.SetVisible(false);
                anomalyView.OnActivate = () =>
                {
                    OnActivate();
                    anomalyView.SetVisible(true);
                    // Cleared so a later visibility change cannot report completion again.
                    anomalyView.OnActivate = null;
                    onComplete?.Invoke(AnomalyEndResult.Success);
                };
            }

            /// <summary>
            /// Hook for subclasses; it runs before the view is shown.
            /// </summary>
            protected virtual void OnActivate()
            {
                
            }
            
            public override void Interrupt()
            {
                End();
            }

            public override void Hide()
            {
                End();
                Debug.Log("Hide visibility anomaly controller");
            }

            /// <summary>
            /// Both Hide and Interrupt end up here, and subclasses override it to clean up or
            /// destroy the view.
            /// </summary>
            protected virtual void End()
            {
                
            }
        }
    }
}
