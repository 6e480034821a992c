// Stand-in for the Unity engine's text core namespace (UnityEngine.TextCore), written for this project's scripts: src imports the namespace but calls nothing in it, so it holds only the font face record.
using System;

namespace UnityEngine.TextCore
{
    [Serializable]
    public struct FaceInfo
    {
        public string familyName;
        public float pointSize;
        public float lineHeight;
    }
}
