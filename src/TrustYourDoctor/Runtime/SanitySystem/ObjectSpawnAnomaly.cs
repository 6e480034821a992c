/*
 * Spawns copies of a prefab at shuffled world points found by a key, optionally waiting before the
 * first copy and between copies, and removes them when hidden or interrupted. Activation reports
 * Success at once, while the spawning coroutine keeps running on the shared GameModuleManager.
 * Hide stops any unfinished spawning and ends the spawned views, either all at once or one by one
 * with pauses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Landmarks;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/BasicSpawnAnomalyProvider")]
    public class ObjectSpawnAnomaly : AnomalyProvider
    {
        [SerializeField] private float delayBeforeSpawn;
        [SerializeField] private float averageDelayBetweenSpawns;
        [SerializeField] private float averageDelayBetweenDespawns;
        [SerializeField] private string spawnPosKey;
        /// <summary>
        /// A negative spawnCount means one copy per spawn point; otherwise it is capped at the
        /// number of points.
        /// </summary>
        [SerializeField] private int spawnCount = -1;
        [SerializeField] private BasicSpawnedAnomalyView anomalyPrefab;
        
        public override AnomalyController GetAnomalyController() => new Controller(this);

        private class Controller : AnomalyController
        {
            private List<BasicSpawnedAnomalyView> spawnedAnomalies = new();
            private Coroutine spawnCoroutine;
            
            public Controller(AnomalyProvider root) : base(root)
            {
                
            }

            public override void BeginActivationProcess(Action<AnomalyEndResult> onComplete)
            {
                spawnCoroutine = Singleton<GameModuleManager>.Instance.StartCoroutine(E_SpawnAnomalies());
                // Success is reported before any copy exists, so the caller doesn't wait for
                // spawning.
                onComplete?.Invoke(AnomalyEndResult.Success);
            }

            private IEnumerator E_SpawnAnomalies()
            {
                var provider = BoundProvider as ObjectSpawnAnomaly;
                if(provider.delayBeforeSpawn > 0)
                    yield return new WaitForSeconds(provider.delayBeforeSpawn);
                
                var spawnPoints = WorldPoints.TryGetPoints(provider.spawnPosKey);
                // If no points are found for spawnPosKey, the coroutine logs a warning and spawns
                // nothing.
                if (spawnPoints.IsNullOrEmpty())
                {
                    Debug.LogWarning("No spawn points found for ObjectSpawnAnomaly: " + provider.name);
                    yield break;
                }

                // For 5 points: spawnCount 3 gives 3, spawnCount 8 gives 5, spawnCount -1 gives 5,
                // and 0 gives none.
                var spawnCount = provider.spawnCount >= 0
                    ? Mathf.Min(provider.spawnCount, spawnPoints.Length)
                    : spawnPoints.Length;
                var spawnPointsShuffled = spawnPoints.Shuffle();
                for (var i = 0; i < spawnCount; i++)
                {
                    var point = spawnPointsShuffled[i];
                    // The view is parented to the point with worldPositionStays false, so it takes
                    // the point's position and rotation; its scale is then reset to one.
                    var view = UnityEngine.Object.Instantiate(provider.anomalyPrefab, point, false);
                    view.transform.localScale = Vector3.one;
                    
                    view.Begin();
                    spawnedAnomalies.Add(view);
                    
                    if(provider.averageDelayBetweenSpawns > 0)
                        yield return new WaitForSeconds(provider.averageDelayBetweenSpawns.RandomAround(0.2f));
                }

                spawnCoroutine = null;
            }

            private IEnumerator E_DespawnAnomalies()
            {
                var averageDelay = (BoundProvider as ObjectSpawnAnomaly).averageDelayBetweenDespawns;
                // Each view is ended and then followed by a randomized pause near averageDelay,
                // including after the last one. The list is cleared only when the loop finishes.
                foreach (var spawnedAnomaly in spawnedAnomalies)
                {
                    spawnedAnomaly.End();
                    
                    yield return new WaitForSeconds(averageDelay.RandomAround(0.2f));
                }
                
                spawnedAnomalies.Clear();
            }

            public override void Interrupt()
            {
                Hide();
            }

            public override void Hide()
            {
                var gm = Singleton<GameModuleManager>.Instance;
                var provider = BoundProvider as ObjectSpawnAnomaly;
                
                // Spawning is stopped first, so no new copy is added while views are being ended.
                if (gm && spawnCoroutine != null)
                {
                    Singleton<GameModuleManager>.Instance.StopCoroutine(spawnCoroutine);
                    spawnCoroutine = null;
                }

                if (gm && provider.averageDelayBetweenDespawns > 0)
                {
                    Singleton<GameModuleManager>.Instance.StartCoroutine(E_DespawnAnomalies());
                }
                else
                {
                    foreach (var spawnedAnomaly in spawnedAnomalies)
                    {
                        // Views that were already destroyed are skipped by Unity's null check.
                        if(spawnedAnomaly)
                            spawnedAnomaly.End();
                    }
                    
                    spawnedAnomalies.Clear();
                }
            }
        }
    }
}
