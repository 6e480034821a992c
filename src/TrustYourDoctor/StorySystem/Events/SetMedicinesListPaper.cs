/*
 * Story action that gives the priest module a list of character medicine tasks, together with the
 * key of the paper they belong to, through SetMedicinesList.
 */
using MiteZa.GameModules;
using System.Collections.Generic;
using Testing.GlobalTests.Priest;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class SetMedicinesListPaper : ProgrammableEventAction
    {
        [SerializeField] string paperKey;

        [SerializeField] private List<CharacterMedicinesTask> medicineTasks;

        public override void ProcessAction()
        {
            GameModulesHandler.GameModules.GetModule<PriestGameModule>().SetMedicinesList(medicineTasks, paperKey);
        }
    }
}
