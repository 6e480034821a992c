/*
 * After a randomized delay near ten seconds, swaps the material on chosen furniture pieces and
 * spawns animated views at world points, then reports Success. Each material entry is matched to
 * furniture by key, and each view entry goes to the first point found for its key. Entries without
 * a match are skipped. Hide stops a pending delay and undoes both changes.
 */
using System;
using System.Linq;
using MiteZa;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Landmarks;
using TrustYourDoctor.Core.OfficeVisuals;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/PortraitAnomaliesProvider")]
    public class PortraitAnomalies : AnomalyProvider
    {
        [SerializeField] private MaterialAnomalyInfo[] materialAnomalies;
        [SerializeField] private SpineAnomalyInfo[] animationAnomalies;
        
        public override AnomalyController GetAnomalyController() => new Controller(this);

        [Serializable]
        private class MaterialAnomalyInfo
        {
            public string furnitureKey;
            public Material material;
        }
        
        [Serializable]
        private class SpineAnomalyInfo
        {
            public string worldPointKey;
            public BasicSpawnedAnomalyView viewPrefab;
        }

        private class Controller : AnomalyController
        {
            private Coroutine coroutine;
            private (Renderer, Material)[] materialAnomalies;
            private BasicSpawnedAnomalyView[] spineAnomalies;
            private Action<AnomalyEndResult> onComplete;
            
            public Controller(AnomalyProvider root) : base(root)
            {
                
            }

            public override void BeginActivationProcess(Action<AnomalyEndResult> onComplete)
            {
                this.onComplete = onComplete;
                coroutine = Singleton<GameModuleManager>.Instance.DoAfterTime(10f.RandomAround(0.2f), Spawn);
            }

            private void Spawn()
            {
                coroutine = null;
                var provider = BoundProvider as PortraitAnomalies;
                var furnitureList = GameModulesHandler.GameModules.GetModule<OfficeVisualsGameModule>().furniture;
                // A furniture key with no match yields a default value that Where drops, so that
                // entry has no effect.
                materialAnomalies = provider.materialAnomalies
                    .Select(a => (furnitureList.FirstOrDefault(f => f.Key == a.furnitureKey), a.material))
                    .Where(f => f.Item1)
                    .Select(f =>
                    {
                        var renderer = f.Item1.Main.GetComponent<Renderer>();
                        // The renderer's previous material is paired with the renderer so that
                        // Hide can restore it.
                        var matCache = renderer.material;
                        renderer.material = f.material;
                        return (renderer, matCache);
                    })
                    .ToArray();

                spineAnomalies = provider.animationAnomalies
                    .Select(view => (view.viewPrefab, WorldPoints.TryGetPoints(view.worldPointKey)))
                    .Where(a => a.Item2 is { Length: > 0 })
                    .Select(a =>
                    {
                        var point = a.Item2[0];
                        var newView = UnityEngine.Object.Instantiate(a.viewPrefab, point);
                        newView.Begin();
                        return newView;
                    }).ToArray();
                
                // Success is reported only after the delay, so the caller waits about ten seconds.
                onComplete?.Invoke(AnomalyEndResult.Success);
            }
            
            public override void Interrupt()
            {
                Hide();
            }

            public override void Hide()
            {
                // The manager check avoids stopping a coroutine on a singleton that is no longer
                // present.
                if (coroutine != null && Singleton<GameModuleManager>.Instance)
                    Singleton<GameModuleManager>.Instance.StopCoroutine(coroutine);
                
                // If Hide runs before Spawn, both arrays are still null and nothing is restored or
                // ended. Setting them to null afterward makes a second Hide do nothing.
                if(!materialAnomalies.IsNullOrEmpty())
                    foreach (var (renderer, matCache) in materialAnomalies)
                        renderer.material = matCache;
                materialAnomalies = null;

                if (!spineAnomalies.IsNullOrEmpty())
                    foreach (var view in spineAnomalies)
                        view.End();
                spineAnomalies = null;
            }
        }
    }
}
