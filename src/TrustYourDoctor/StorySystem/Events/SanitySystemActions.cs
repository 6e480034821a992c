/*
 * Empty base that groups sanity-system story actions such as BeginAnomaly.
 */
namespace TrustYourDoctor.StorySystem.Events
{
    public abstract class SanitySystemActions : ProgrammableEventAction
    {

    }
}
