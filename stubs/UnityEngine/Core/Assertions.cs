// Stand-in for the Unity engine's assertions (UnityEngine.Assertions), written for this project's scripts.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
