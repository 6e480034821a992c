// Stand-in for the Unity engine's camera (UnityEngine), written for this project's scripts: projections are plain math over its transform.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// aspect is always derived from pixelRect here and cannot be set, unlike the engine's
        /// settable Camera.aspect.
        /// </summary>
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture ? targetTexture.width : Screen.width, h = targetTexture ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }
        public float aspect => pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f;
        /// <summary>
        /// Render draws nothing in this stub, where the engine renders the camera's view into its
        /// target.
        /// </summary>
        public void Render() { }

        Vector3 Pos => transform ? transform.position : Vector3.zero;
        Quaternion Rot => transform ? transform.rotation : Quaternion.identity;
        float HalfHeight(float z) => orthographic ? orthographicSize : MathF.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * z;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var v = Quaternion.Inverse(Rot) * (position - Pos);
            var h = HalfHeight(v.z);
            if (h == 0f) return new Vector3(0.5f, 0.5f, v.z);
            return new Vector3(v.x / (h * aspect) * 0.5f + 0.5f, v.y / h * 0.5f + 0.5f, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var h = HalfHeight(position.z);
            var local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return Pos + Rot * local;
        }
        public Vector3 ViewportToScreenPoint(Vector3 position) { var r = pixelRect; return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z); }
        public Vector3 ScreenToViewportPoint(Vector3 position) { var r = pixelRect; return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z); }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Ray ViewportPointToRay(Vector3 position)
        {
            var origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? Rot * Vector3.forward : origin - Pos);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }
}
