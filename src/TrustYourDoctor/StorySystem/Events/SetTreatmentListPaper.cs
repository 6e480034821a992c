/*
 * Story action that passes a list of character-treatment pairs and a paper key to the priest
 * module's SetTreatmentList. The list starts empty, so an action left unedited passes an empty
 * list rather than null.
 */
using MiteZa.GameModules;
using System.Collections.Generic;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using Testing.GlobalTests.Priest;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class SetTreatmentListPaper : ProgrammableEventAction
    {
        [SerializeField] string paperKey;

        [SerializeField] private List<CharacterTreatmentPair> treatmentCharacterList = new List<CharacterTreatmentPair>();

        public override void ProcessAction()
        {
            GameModulesHandler.GameModules.GetModule<PriestGameModule>().SetTreatmentList(treatmentCharacterList, paperKey);
        }
    }
}
