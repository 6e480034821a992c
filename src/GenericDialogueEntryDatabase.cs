/*
 * Asset that groups the dialogue entry containers for greetings, for having or lacking a hint, and
 * for goodbyes after a healed or unhealed outcome.
 */
using TrustYourDoctor.Core.Dialogues;
using UnityEngine;

[CreateAssetMenu(menuName = "TrustYourDoctor/Data/Dialogue/GenericEntriesDatabase")]
public class GenericDialogueEntryDatabase : ScriptableObject
{
    public DialogueEntryContainer greetingsContainer;
    
    public DialogueEntryContainer hasHintContainer;

    public DialogueEntryContainer hasNoHintContainer;

    public DialogueEntryContainer goodbyeHealedContainer;

    public DialogueEntryContainer goodbyeNotHealedContainer;
}
