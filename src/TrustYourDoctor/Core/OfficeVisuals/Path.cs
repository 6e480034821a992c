/*
 * Holds one skitter route, the objects that must be active for it, and an in-use flag that exists
 * only at runtime.
 */
namespace TrustYourDoctor.Core.OfficeVisuals
{
    using PathCreation;
    using UnityEngine;

    [System.Serializable]
    public class Path
    {
        public PathCreator path;
        public GameObject[] pathDependency;
        [System.NonSerialized]
        public bool occupied;
    }
}
