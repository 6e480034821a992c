// Stand-in for the Unity engine's mesh and rect offset (UnityEngine), written for this project's scripts.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] verts = Array.Empty<Vector3>();
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone(); }
    }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Top, m_Bottom;
        public RectOffset() { }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
    }
}
