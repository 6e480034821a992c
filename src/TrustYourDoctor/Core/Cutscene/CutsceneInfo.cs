/*
 * Editor-created asset that pairs a music event with a polymorphic list of StoryScene entries.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.TextCore;

namespace TrustYourDoctor.Core.Cutscene
{
    [CreateAssetMenu(fileName = "New CutsceneInfo", menuName = "MiteZa/Story Telling/Cutscene Info")]
    public class CutsceneInfo : ScriptableObject
    {
        public EventReference music;
        public PolymorphList<StoryScene> storyScenes = new();
    }
}
