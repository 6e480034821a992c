/*
 * A totem step that picks one group of dialogue entries at random and speaks it through the totem.
 * It is skipped when a configured flag is already set.
 */
using System;
using System.Collections;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [Serializable]
    public class TotemRandomSpeak : TotemStepSequence
    {
        [SerializeField] private string checkFlag;
        [SerializeField] private RandomEntries[] randomEntries;

        public override IEnumerator E_Seq()
        {
            // A blank checkFlag turns the skip off.
            if (!string.IsNullOrWhiteSpace(checkFlag) && GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().HasFlags(checkFlag))
                yield break;

            // One whole group is chosen, so its entries are always spoken as a set.
            var entries = randomEntries.RandomElement();
            yield return new TotemSpeaker().E_Speak(entries.entries, Totem);
        }

        [Serializable]
        public class RandomEntries
        {
            public DialogueEntry[] entries;
        }
    }
}
