/*
 * Base class for spawned anomaly views, which subclasses implement through Begin and End hooks.
 */
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    public abstract class BasicSpawnedAnomalyView : MonoBehaviour
    {
        public abstract void Begin();
        public abstract void End();
    }
}
