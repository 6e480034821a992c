/*
 * Shows one dialogue button per configured choice on the current visitor's character and waits
 * until one is clicked. The first click removes every choice button from the viewport and runs
 * that choice's actions. The sequence ends quietly if no VisitorProcess is inside or its visitor
 * is not a CharacterModel.
 */
using System;
using System.Collections;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class DialogueChociesSequence : ProgrammableEventSequence
    {
        /// <summary>
        /// Passed to both RegisterButton and UnregisterButton, so buttons are removed from the same
        /// viewport they were added to.
        /// </summary>
        [SerializeField] private string viewport;
        [SerializeField] private Choice[] choices;

        public override IEnumerator E_Seq()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            if (visitorModule.TryGetInsideProcess<VisitorProcess>(out var visitorProcess) is false) yield break;
            if (visitorProcess.Visitor is not CharacterModel characterModel) yield break;

            // Shared by every button's handler. It ends the wait and blocks any click after the
            // first.
            bool complete = false;
            foreach (var choice in choices)
            {
                // Declared inside the loop and called with the loop's own choice. Each button
                // therefore runs the actions of the choice it was made for.
                void OnClick(Choice argChoice)
                {
                    // Ignores later clicks that arrive before the buttons are gone, so only one
                    // choice's actions ever run.
                    if (complete) return;
                    
                    complete = true;
                    foreach (var allChoice in choices)
                    {
                        // Buttons are removed by their label key, so two choices sharing a key
                        // share a removal call.
                        characterModel.DialogueModel.UnregisterButton(allChoice.label.key, viewport);
                    }
                    foreach (var ev in argChoice.actions)
                    {
                        ev.ProcessAction();
                    }
                    
                }

                characterModel.DialogueModel.RegisterButton(choice.label, () => OnClick(choice), viewport);
            }

            yield return new WaitUntil(() => complete);
        }

        /// <summary>
        /// One selectable answer, made of the text shown on its button and the actions run when it
        /// is picked.
        /// </summary>
        [Serializable]
        public class Choice
        {
            public LocalizedField label;
            public PolymorphList<ProgrammableEventAction> actions;
        }
    }
}
