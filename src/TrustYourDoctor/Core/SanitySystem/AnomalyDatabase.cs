/*
 * An asset listing anomaly batches, exposed directly as the serialized array through Batches.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/AnomalyDatabase")]
    public class AnomalyDatabase : ScriptableObject
    {
        [SerializeField] private AnomalyBatch[] anomalyBatches;

        public AnomalyBatch[] Batches => anomalyBatches;
    }
}
