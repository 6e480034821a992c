/*
 * Tutorial toggles for the treatment game: blocking laudanum, allowing medicine use, and blocking
 * mixing. LaudanumBlock applies its flag to each LaudanumUsable in the doctor items inventory.
 * MedicineUsageBlock and MixBlock only set fields on TreatmentModule.
 */
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Runtime.UsableItems;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class LaudanumBlock : TutorialEventActions
    {
        [SerializeField] private bool block;
        
        public override void ProcessAction()
        {
            var laudanums = Singleton<GameInventories>.Instance.doctorItems.GetAllGameItems<LaudanumUsable>();

            // A null or empty result returns early, so the loop never runs over a null collection.
            if (laudanums.IsNullOrEmpty()) return;
            
            foreach (var laudanum in laudanums)
                laudanum.SetBlock(block);
        }
    }
    
    [System.Serializable]
    public class MedicineUsageBlock : TutorialEventActions
    {
        [SerializeField] private bool canUse = true;

        public override void ProcessAction()
        {
            GameModulesHandler.GameModules.GetModule<TreatmentModule>().canUseMedicine = canUse;
        }
    }
    
    [System.Serializable]
    public class MixBlock : TutorialEventActions
    {
        [SerializeField] private bool isBlocked;
        
        public override void ProcessAction()
        {
            GameModulesHandler.GameModules.GetModule<TreatmentModule>().mixBlocked = isBlocked;
        }
    }

}
