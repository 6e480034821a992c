// Stand-in for the Unity engine's text core namespace (UnityEngine.TextCore), written for this project's scripts: src imports the namespace but calls nothing in it, so it holds only an empty font face record.
namespace UnityEngine.TextCore
{
    public struct FaceInfo { }
}
