using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MiteZa.Extensions
{
    /// <summary>
    /// Helpers on engine types: transforms, vectors, colours, visibility and event triggers.
    /// </summary>
    public static class UnityExtensions
    {
        /// <summary>
        /// "RRGGBB" or "RRGGBBAA", with or without a leading '#'; alpha defaults to opaque.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            hex = hex.TrimStart('#');
            float Channel(int index) => byte.Parse(hex.Substring(index * 2, 2), NumberStyles.HexNumber) / 255f;
            return new Color(Channel(0), Channel(1), Channel(2), hex.Length >= 8 ? Channel(3) : 1f);
        }

        public static RectTransform AsRt(this Transform transform) => transform as RectTransform;

        /// <summary>
        /// Clockwise rotation about the local Z axis in degrees, 0..360, the way a clock hand
        /// turned by Euler(Vector3.back * angle) reads back its angle.
        /// </summary>
        public static float GetAngle(this Transform transform)
        {
            return (360f - transform.localEulerAngles.z) % 360f;
        }

        /// <summary>
        /// True when the object's position lies in front of the camera and inside its view.
        /// </summary>
        public static bool IsVisibleByFrustum(this GameObject gameObject, Camera camera)
        {
            Vector3 viewportPoint = camera.WorldToViewportPoint(gameObject.transform.position);
            return viewportPoint.z > 0
                   && viewportPoint.x >= 0 && viewportPoint.x <= 1
                   && viewportPoint.y >= 0 && viewportPoint.y <= 1;
        }

        /// <summary>
        /// A rect of size * fraction centred in a rect of the given size placed at the origin; for
        /// example 1000x500 with 0.5 gives x 250, y 125, size 500x250.
        /// </summary>
        public static Rect GetCenteredRect(this Vector2 size, float fraction)
        {
            Vector2 innerSize = size * fraction;
            return new Rect((size - innerSize) * 0.5f, innerSize);
        }

        /// <summary>
        /// Component-wise product.
        /// </summary>
        public static Vector3 Mult(this Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        /// <summary>
        /// Looks for the component on the parents only, nearest first, skipping the object itself.
        /// Returns null when no parent has it.
        /// </summary>
        public static T GetComponentInOneParent<T>(this Component component) where T : Component
        {
            for (Transform parent = component.transform.parent; parent != null; parent = parent.parent)
            {
                T found = parent.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds a callback for one event type to the trigger's entries.
        /// </summary>
        public static void RegisterTriggerEvent(this EventTrigger trigger, EventTriggerType type, Action<BaseEventData> callback)
        {
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(data => callback(data));
            trigger.triggers.Add(entry);
        }
    }
}
