/*
 * Treatment action that passes canUseMedicines to the medicines inventory of the GameInventories
 * singleton, turning medicine use on or off for the whole inventory rather than for one patient.
 */
using MiteZa.Core;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameItems;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class EnableTreatment : TreatmentActions
    {
        [SerializeField] private bool canUseMedicines = true;

        public override void ProcessAction()
        {
            Singleton<GameInventories>.Instance.medicines.SetCanUseMedicines(canUseMedicines);
        }
    }
}
