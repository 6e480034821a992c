/*
 * Shortcuts that switch a GameObject active or inactive.
 */
using UnityEngine;

namespace MiteZa.Extensions
{
    public static class GameObjectExtensions
    {
        public static void SetActiveTrue(this GameObject go) => go.SetActive(true);
        public static void SetActiveFalse(this GameObject go) => go.SetActive(false);
    }
}
