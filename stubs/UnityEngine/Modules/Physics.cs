// Stand-in for the Unity engine's physics queries and colliders (UnityEngine), written for this project's scripts: a ray hits the nearest enabled collider it crosses, each collider being the box the scene gives it.
namespace UnityEngine
{
    public class Collider : Component
    {
        // the collider's box around its object's origin, as the scene sizes it (a box collider's size, a mesh collider's
        // mesh bounds); a collider given no size is hit by nothing
        [SerializeField] Vector3 size;

        public bool enabled { get; set; } = true;

        internal bool Hit(Ray ray, out float distance, out Vector2 uv)
        {
            distance = 0f; uv = default;
            if (!enabled || !gameObject.activeInHierarchy || size == Vector3.zero) return false;
            var o = transform.InverseTransformPoint(ray.origin);
            var d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = size * -0.5f, max = size * 0.5f;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ds[i]) < 1e-8f) { if (os[i] < mins[i] || os[i] > maxs[i]) return false; continue; }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            // a ray that starts inside a collider does not hit it
            if (near < 0f || far < near) return false;
            distance = near;
            var p = o + d * distance;
            uv = new Vector2(size.x != 0 ? (p.x - min.x) / size.x : 0f, size.y != 0 ? (p.y - min.y) / size.y : 0f);
            return true;
        }
    }

    public class MeshCollider : Collider { }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector2 textureCoord { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            float best = maxDistance;
            bool any = false;
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Hit(ray, out var distance, out var uv) && distance <= best)
                {
                    best = distance; any = true;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, textureCoord = uv, collider = c };
                }
            return any;
        }
    }

    // the engine's internal camera raycasts, found by name through reflection: the 3D one hits the nearest collider on
    // the layers a ray hits by default (the mask the caller passes is the camera's to narrow, not applied here); there
    // are no 2D colliders
    static class CameraRaycastHelper
    {
        static GameObject RaycastTry_Injected(Camera cam, ref Ray ray, float distance, int layerMask) =>
            Physics.Raycast(ray, out var hit, distance) ? hit.collider.gameObject : null;
        static GameObject RaycastTry2D_Injected(Camera cam, ref Ray ray, float distance, int layerMask) => null;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
