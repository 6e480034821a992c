/*
 * A pooled tachometer label. Release hands it back to its assigned Pool, which must be set before
 * Release is called.
 */
using MiteZa.Core.Localization;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Tachometer
{
    public class TachometerValue : MonoBehaviour, com.MiteZa.Misc.IPoolItem<TachometerValue>
    {
        [SerializeField] public LocalizedText localizer;

        public com.MiteZa.Misc.Pool<TachometerValue> Pool { get; set; }

        public void Release()
        {
            Pool.Release(this);
        }
    }
}
