/*
 * Empty abstract base that groups the story actions driving the camera module.
 */
using System;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public abstract class CameraEventAction : ProgrammableEventAction
    { }
}
