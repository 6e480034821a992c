// Stand-in for the PathCreation package (namespace PathCreation): a path through points, with the point and rotation at a distance or time along its polyline.
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation
{
    public enum EndOfPathInstruction { Loop, Reverse, Stop }

    // The path's points are set in the creator's local space; its vertex path is in world space.
    public class PathCreator : MonoBehaviour
    {
        public List<Vector3> points = new();
        public bool isClosedLoop;

        /// <summary>
        /// Builds a new VertexPath on each read, with straight segments between the points, whereas
        /// PathCreation keeps one cached path sampled from its bezier curve.
        /// </summary>
        public VertexPath path
        {
            get
            {
                var world = new List<Vector3>(points.Count);
                foreach (var p in points) world.Add(transform.TransformPoint(p));
                return new VertexPath(world, isClosedLoop);
            }
        }
    }

    public class VertexPath
    {
        private readonly Vector3[] vertices;
        private readonly float[] cumulative;

        public VertexPath(IList<Vector3> points, bool isClosedLoop)
        {
            int n = points.Count + (isClosedLoop && points.Count > 1 ? 1 : 0);
            vertices = new Vector3[n];
            for (int i = 0; i < n; i++) vertices[i] = points[i % points.Count];
            cumulative = new float[n];
            for (int i = 1; i < n; i++) cumulative[i] = cumulative[i - 1] + Vector3.Distance(vertices[i - 1], vertices[i]);
        }

        public float length => cumulative.Length == 0 ? 0f : cumulative[cumulative.Length - 1];
        public Vector3 GetPointAtTime(float t, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop) =>
            PointAtDistance(Wrap(t, endOfPathInstruction) * length);

        public Vector3 GetPointAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop) =>
            GetPointAtTime(length > 0f ? dst / length : 0f, endOfPathInstruction);

        /// <summary>
        /// Private here, whereas PathCreation's VertexPath makes GetDirectionAtDistance public.
        /// </summary>
        private Vector3 GetDirectionAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            if (vertices.Length < 2) return Vector3.forward;
            int i = SegmentAt(Wrap(length > 0f ? dst / length : 0f, endOfPathInstruction) * length);
            var direction = vertices[i + 1] - vertices[i];
            return direction == Vector3.zero ? Vector3.forward : direction.normalized;
        }

        /// <summary>
        /// The roll follows world up, or back when the path runs vertically, whereas PathCreation
        /// uses the path's own normals.
        /// </summary>
        public Quaternion GetRotationAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            var direction = GetDirectionAtDistance(dst, endOfPathInstruction);
            var up = Mathf.Abs(Vector3.Dot(direction, Vector3.up)) > 0.999f ? Vector3.back : Vector3.up;
            return Quaternion.LookRotation(direction, up);
        }

        // Time along the path (0..1) after the path's end has been handled.
        private static float Wrap(float t, EndOfPathInstruction instruction)
        {
            switch (instruction)
            {
                case EndOfPathInstruction.Loop:
                    t %= 1f;
                    return t < 0f ? t + 1f : t;
                case EndOfPathInstruction.Reverse:
                    t %= 2f;
                    if (t < 0f) t += 2f;
                    return t > 1f ? 2f - t : t;
                default:
                    return Mathf.Clamp01(t);
            }
        }

        private int SegmentAt(float dst)
        {
            int i = 0;
            while (i < vertices.Length - 2 && cumulative[i + 1] < dst) i++;
            return i;
        }

        private Vector3 PointAtDistance(float dst)
        {
            if (vertices.Length == 0) return Vector3.zero;
            if (vertices.Length == 1) return vertices[0];
            int i = SegmentAt(dst);
            float segment = cumulative[i + 1] - cumulative[i];
            float f = segment > 0f ? (dst - cumulative[i]) / segment : 0f;
            return Vector3.Lerp(vertices[i], vertices[i + 1], f);
        }
    }
}
