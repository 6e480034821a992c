/*
 * A totem step that speaks a fixed list of dialogue phrases through the totem and waits until the
 * speech finishes, unless a configured flag is already set.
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
    public class TotemEventSpeak : TotemStepSequence
    {
        [SerializeField] private string checkFlag;
        [SerializeField] private DialogueEntry[] dialoguePhrases;

        public override IEnumerator E_Seq()
        {
            // An empty or whitespace checkFlag means the phrases are always spoken.
            if (!string.IsNullOrWhiteSpace(checkFlag) && GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().HasFlags(checkFlag))
                yield break;
            
            yield return new TotemSpeaker().E_Speak(dialoguePhrases, Totem);
        }
    }
}
