/*
 * ScriptableObject asset, creatable from the asset menu, that only wraps one
 * DialogueEntryContainer.
 */
using TrustYourDoctor.Core.Dialogues;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Dialogue
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Data/Dialogue/DialogueEntryCollection", fileName = "DialogueEntryCollection")]
    public class DialogueEntryCollection : ScriptableObject
    {
        public DialogueEntryContainer entryContainer;
    }
}
