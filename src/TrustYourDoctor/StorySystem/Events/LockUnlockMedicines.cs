/*
 * Story action that passes its raw medicines string, unparsed, to the medicines inventory. The
 * inventory's LockUnlockMedicines method interprets the string.
 */
using UnityEngine;
using TrustYourDoctor.Core.GameItems;
using MiteZa.Core;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class LockUnlockMedicines : ProgrammableEventAction
    {
        [SerializeField, Tooltip("Comma-separated, exclamation-negated list of medicine names")]
        private string medicines;


        public override void ProcessAction()
        {
            Singleton<GameInventories>.Instance.medicines.LockUnlockMedicines(medicines);
        }
    }
}
