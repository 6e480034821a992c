/*
 * One dialogue entry: a message getter and a float wait time.
 */
namespace TrustYourDoctor.Core.Dialogues
{
    public interface IDialogueEntry
    {
        string GetMessage();
        float WaitTime { get; }
    }
}
