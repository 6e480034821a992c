/*
 * Keeps a static, name-keyed registry of point transforms: each instance registers its array under
 * its GameObject name in Awake and removes it on destroy, and lookups return null for unknown
 * names.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.Landmarks
{
    public class WorldPoints : MonoBehaviour
    {
        [SerializeField] private Transform[] points;
        private static System.Collections.Generic.Dictionary<string, Transform[]> registeredPoints = new System.Collections.Generic.Dictionary<string, Transform[]>();
        /// <summary>
        /// Dictionary.Add throws if another live object with the same name is already registered.
        /// </summary>
        private void Awake() => registeredPoints.Add(gameObject.name, points);
        private void OnDestroy() => registeredPoints.Remove(gameObject.name);

        public static Transform[] TryGetPoints(string key) => registeredPoints.TryGetValue(key, out Transform[] points) ? points : null;
    }
}
