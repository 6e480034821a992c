/*
 * Asset for one dialogue block: the prefab to spawn and the blocks that may follow it, one of
 * which the scroll view picks at random.
 */
using System.Collections.Generic;
using UnityEngine;
using MiteZa.Extensions;

namespace TrustYourDoctor.Core.Dialogues
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Data/Dialogue/DialogueBlockData", fileName = "DialogueBlockData")]
    public class DialogueBlockData : ScriptableObject
    {
        public DialogueBubbleBlock prefab;
        public List<DialogueBlockData> possibleFollowupBlocks;
    }
}
