/*
 * Tutorial action that sets the isHumorsCircleInteractable flag on the illness codex module, so a
 * tutorial step can lock or unlock the humors circle.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.NewDialogueSystem;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class SetHumorsCircleInteractable : TutorialEventActions
    {
        [SerializeField] private bool isInteractable;
        
        public override void ProcessAction()
        {
            GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().isHumorsCircleInteractable = isInteractable;
        }
    }
}
