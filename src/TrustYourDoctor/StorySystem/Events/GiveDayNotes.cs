/*
 * Shows the notes widget with the configured background and notes, and holds the sequence until
 * the widget's onComplete callback reports it has closed.
 */
using System;
using System.Collections;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class GiveDayNotes : ProgrammableEventSequence
    {
        [SerializeField] private Sprite background;
        /// <summary>
        /// Passed to the widget unchanged as its joinedNotes context.
        /// </summary>
        [SerializeField] private LocalizedField[] joinedNotes;
        public override IEnumerator E_Seq()
        {
            var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            // Set only by the widget's onComplete callback.
            var isHidden = false;
            
            uiModule.ShowWidgetAtOnce("NotesWidget", new NotesWidget.Context
            {
                backgroundSprite = background,
                joinedNotes = joinedNotes,
                onComplete = () => isHidden = true
            });

            yield return new WaitUntil(() => isHidden);
        }
    }
}
