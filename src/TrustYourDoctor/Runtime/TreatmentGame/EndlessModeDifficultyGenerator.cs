/*
 * Chooses treatment difficulty in endless mode from the running patient total. Each GetProvider
 * call builds a fresh Provider, so progress is kept per provider and not on the asset. The
 * provider holds two queues sorted by ascending patientCount, one for fishman patients and one for
 * the rest. Each request may advance the matching queue by one entry once the total reaches the
 * head's threshold. The current entry's selector then draws a random difficulty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Runtime.Modes;
using UnityEngine;
using DifficultyGenerator = MiteZa.TrustYourDoctor.Core.TreatmentGame.DifficultyGenerator;

namespace TrustYourDoctor.Runtime.TreatmentGame
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Treatment/DifficultyGenerator/EndlessDifficultyGenerator")]
    public class EndlessModeDifficultyGenerator : DifficultyGenerator
    {
        [SerializeField]
        EndlessDifficulty[] difficultyData;
        
        [SerializeField]
        EndlessDifficulty[] fishmanDifficultyData;

        public override IDifficultyProvider GetProvider() => new Provider(this);

        [Serializable]
        class Provider : IDifficultyProvider
        {
            Queue<EndlessDifficulty> difficultyQueue;
            Queue<EndlessDifficulty> fishmanDiffQueue;

            /// <summary>
            /// The entry in effect for regular patients. It is null until the first request and
            /// stays set after the queue empties.
            /// </summary>
            EndlessDifficulty difficultyGenerator;
            EndlessDifficulty fishmanGenerator;

            public Provider(EndlessModeDifficultyGenerator generator)
            {
                // Sorting makes the queue head the lowest threshold. OrderBy is stable, so entries
                // with equal counts keep their inspector order.
                difficultyQueue = new Queue<EndlessDifficulty>(generator.difficultyData.OrderBy(d => d.patientCount));
                fishmanDiffQueue = new Queue<EndlessDifficulty>(generator.fishmanDifficultyData.OrderBy(d => d.patientCount));
            }

            public Difficulty GetDifficulty(bool argIsFishman)
            {
                return argIsFishman ? GetDifficulty(fishmanDiffQueue, ref fishmanGenerator) : GetDifficulty(difficultyQueue, ref difficultyGenerator);
            }

            /// <summary>
            /// At most one entry is dequeued per call, so thresholds that are already passed
            /// advance one call at a time. Until the first threshold is reached, the lowest entry is used.
            /// </summary>
            private Difficulty GetDifficulty(Queue<EndlessDifficulty> queue, ref EndlessDifficulty diff)
            {
                // The first request takes the head whatever its threshold. For thresholds 0, 5 and
                // 10 with a total of 12, successive calls move to 0, then 5, then 10, one per
                // call.
                if (queue.TryPeek(out var genData) && (diff == null || GameModulesHandler.GameModules.GetModule<EndlessBaseModule>().TotalPatients >= genData.patientCount))
                {
                    diff = genData;
                    queue.Dequeue();
                }

                // After the last threshold is dequeued, the final entry keeps serving every
                // request.
                return diff.difficultySelector.GetRandomDifficulty();
            }
        }

        [Serializable]
        class EndlessDifficulty
        {
            [Tooltip("After patients")]
            public int patientCount;
            public DifficultySelector difficultySelector;
        }
    }
}
