/*
 * Common base type for the programmable event actions of endless modes.
 */
using TrustYourDoctor.StorySystem.Events;

namespace TrustYourDoctor.Runtime.EndlessMode
{
    public abstract class EndlessModeActions : ProgrammableEventAction
    {
        protected EndlessModeActions()
        {

        }
    }
}
