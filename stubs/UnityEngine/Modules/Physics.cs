// Stand-in for the Unity engine's physics queries and colliders (UnityEngine), written for this project's scripts: there is no physics world, so queries hit nothing.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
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
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers) { hitInfo = default; return false; }
    }

    // the engine's internal camera raycasts, found by name through reflection: no physics world, so they hit nothing
    static class CameraRaycastHelper
    {
        static GameObject RaycastTry_Injected(Camera cam, ref Ray ray, float distance, int layerMask) => null;
        static GameObject RaycastTry2D_Injected(Camera cam, ref Ray ray, float distance, int layerMask) => null;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
