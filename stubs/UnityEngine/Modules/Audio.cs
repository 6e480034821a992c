// Stand-in for the Unity engine's audio clip asset (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
