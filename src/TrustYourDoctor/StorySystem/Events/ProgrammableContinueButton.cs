/*
 * Shows a single continue button with the given text on the inside visitor's dialogue and waits
 * until it is clicked. It ends quietly if no VisitorProcess is inside or its visitor is not a
 * CharacterModel. Instances come either from inspector data, through the parameterless
 * constructor, or from code through the second constructor.
 */
using System;
using System.Collections;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class ProgrammableContinueButton : ProgrammableEventSequence
    {
        /// <summary>
        /// Viewport the button is registered in. The code-facing constructor leaves it null unless
        /// one is given.
        /// </summary>
        [SerializeField] private string viewport;
        [SerializeField] private LocalizedField requestText;

        public ProgrammableContinueButton()
        {
        }

        public ProgrammableContinueButton(LocalizedField requestText, string viewport = null)
        {
            this.requestText = requestText;
            this.viewport = viewport;
        }

        public override IEnumerator E_Seq()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            if (visitorModule.TryGetInsideProcess<VisitorProcess>(out var visitorProcess) is false) 
                yield break;

            if (visitorProcess.Visitor is not CharacterModel characterModel) 
                yield break;


            bool onComplete = false;
            // The callback only sets the flag. Removing the button is left to the dialogue model.
            characterModel.DialogueModel.RegisterButton(requestText, () => onComplete = true, viewport);
            
            yield return new WaitUntil(() => onComplete);
        }
    }
}
