/*
 * Empty abstract base that groups tutorial story actions.
 */
using MiteZa.Core;

namespace TrustYourDoctor.StorySystem.Events
{

    [System.Serializable]
    public abstract class TutorialEventActions : ProgrammableEventAction
    {
    }
}
