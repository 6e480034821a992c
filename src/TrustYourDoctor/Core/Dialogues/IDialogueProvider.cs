using System.Collections.Generic;

namespace TrustYourDoctor.Core.Dialogues
{
    /// <summary>
    /// A source of dialogue entries, each paired with the viewport it is shown in.
    /// </summary>
    public interface IDialogueProvider : IEnumerable<(string, IDialogueEntry)>
    {
    }
}
