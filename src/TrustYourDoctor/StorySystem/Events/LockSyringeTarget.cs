/*
 * Story action that sets the fill-value target on a syringe looked up by name in the
 * GameInventories singleton. If no syringe has that name, nothing changes.
 */
using UnityEngine;
using TrustYourDoctor.Core.GameItems;
using MiteZa.Core;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class LockSyringeTarget : ProgrammableEventAction
    {
        [SerializeField]
        private int target = -1;

        [SerializeField]
        private string syringeName = "big_syringe";

        public override void ProcessAction()
        {
            if (Singleton<GameInventories>.Instance.TryGetGameItem(syringeName, out Syringe syringe))
            {
                syringe.syringeFillValueTarget = target;
            }
        }
    }
}
