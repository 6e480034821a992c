/*
 * A symptom asset that supplies the dialogue revealing it to the player, from two sets: regular
 * hints and weak hints. The entry used from each set is looked up in the current gameplay state's
 * session data, passing the symptom itself.
 */
using System.Collections.Generic;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Symptoms
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Data/Symptoms/DialogueSymptom")]
    public class DialogueSymptom : Symptom
    {
        [SerializeField] private DialogueHints[] dialogueHints;
        [SerializeField] private DialogueHints[] weakHints;

        public int HintsCount => dialogueHints.Length;
        public int WeakHintsCount => weakHints.Length;

        public List<DialogueEntry> GetHints()
        {
            // When no hints are set, this returns null rather than an empty list, and the session
            // data is not consulted.
            if (dialogueHints.IsNullOrEmpty()) return null;
            var gameplayState = GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentState as GameplayState;
            return dialogueHints[gameplayState.SessionData.GetHintIndex(this)].dialogueEntries;
        }
        
        public List<DialogueEntry> GetWeakHints()
        {
            if (weakHints.IsNullOrEmpty()) return null;
            var gameplayState = GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentState as GameplayState;
            return weakHints[gameplayState.SessionData.GetWeakHintIndex(this)].dialogueEntries;
        }
    }

    [System.Serializable]
    public class DialogueHints
    {
        public List<DialogueEntry> dialogueEntries;
    }
}
