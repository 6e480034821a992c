/*
 * Plays a fixed series of dialogue lines for a character, one after another. E_Seq first turns the
 * camera to its default focus. It then hands each keyed entry from the provider to the character's
 * dialogue model and waits for that entry's completion callback before the next, with an optional
 * formatter rewriting each message first.
 */
namespace TrustYourDoctor.Core.PatientAcceptance
{
    using System.Collections;
    using TrustYourDoctor.Character;
    using TrustYourDoctor.Core.Dialogues;
    using MiteZa.Extensions;
    using MiteZa.GameModules;
    using UnityEngine;

    public class CustomDialogueSequence : Sequence
    {
        readonly CharacterModel _characterModel;
        readonly IDialogueProvider _dialogueProvider;
        readonly IStringFormatting formatting;

        public CustomDialogueSequence(CharacterModel argCharacterModel,
            IDialogueProvider argDialogueProvider, IStringFormatting formatter = null)
        {
            _characterModel = argCharacterModel;
            _dialogueProvider = argDialogueProvider;
            formatting = formatter;
        }

        public override IEnumerator E_Seq()
        {
            var cameraModule = GameModulesHandler.GameModules.GetModule <CameraModule>();
            var isCameraLocked = cameraModule.isLocked;
            // The lock is lifted only for the focus call and then restored, so the camera turns
            // even when locked and keeps its lock state.
            cameraModule.isLocked = false;
            cameraModule.FocusCamera (FixedCamera.FocusPointsType.Default);
            cameraModule.isLocked = isCameraLocked;
            
            var dialogueModel = _characterModel.DialogueModel;
            var spoken = false;
            var onComplete = new System.Action(() => spoken = true);
            var dialogueWaiter = new WaitUntil(() => spoken);
            foreach (var (key, dialogueEntry) in _dialogueProvider)
            {
                var innerDialogueEntry = formatting == null
                    ? dialogueEntry
                    : new DirectDialogueEntry(dialogueEntry.GetMessage().FormatText(formatting),
                        dialogueEntry.WaitTime);
                // Resetting the shared flag before each entry lets the single WaitUntil wait again
                // for the new entry's callback.
                spoken = false;
                dialogueModel.AddEntry(innerDialogueEntry, key, onComplete);
                yield return dialogueWaiter;
            }
        }
    }
}
