/*
 * Story action that passes an array of localized notes and a paper key to the priest module's
 * SetNotesList. It is the notes counterpart of the medicine and treatment list actions.
 */
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using Testing.GlobalTests.Priest;
using UnityEngine;
namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class SetNotesListPaper : ProgrammableEventAction
    {
        [SerializeField] string paperKey;
       
        [SerializeField] private LocalizedField[] notes;

        public override void ProcessAction()
        {
            GameModulesHandler.GameModules.GetModule<PriestGameModule>().SetNotesList(notes, paperKey);
        }
    }
}
