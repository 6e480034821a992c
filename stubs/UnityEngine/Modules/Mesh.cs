// Stand-in for the Unity engine's mesh and rect offset (UnityEngine), written for this project's scripts.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] verts = Array.Empty<Vector3>();
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone(); }
        public int vertexCount => verts.Length;
    }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }
        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;
    }
}
