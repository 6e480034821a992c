/*
 * Abstract base for every story action configured in the inspector; running an action means
 * calling ProcessAction.
 */
using System;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public abstract class ProgrammableEventAction
    {
        public abstract void ProcessAction();
    }
}
