/*
 * Three separate story actions. One gives a totem for a creature through the totems singleton. One
 * sets a dose on the humors circle found in the scene, with no animation. One restores default
 * gameplay input and activates the raycaster again.
 */
using System;
using TrustYourDoctor.CreaturesSystem;
using MiteZa.Core;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class GiveTotem : ProgrammableEventAction
    {
        [UnityEngine.SerializeField] private CreatureInfo creatureInfo;
        public override void ProcessAction() => Singleton<TotemsController>.Instance.GiveTotem(creatureInfo);
    }

    [Serializable]
    public class SetHumorCircleValue : ProgrammableEventAction
    {
        /// <summary>
        /// Defaults to Choleric with a dose of zero.
        /// </summary>
        [UnityEngine.SerializeField] private MiteZa.TrustYourDoctor.Core.TreatmentGame.IllnessCategory illnessCategory = MiteZa.TrustYourDoctor.Core.TreatmentGame.IllnessCategory.Choleric;
        [UnityEngine.SerializeField] private int dose = 0;

        public override void ProcessAction()
        {
            // The loaded scene is searched on every run. If no circle exists, an error is logged
            // and nothing changes.
            var HumorsCircle = UnityEngine.Object.FindObjectOfType<TrustYourDoctor.Runtime.UI.HumorsCircle>();

            if (HumorsCircle == null)
            {
                UnityEngine.Debug.LogError("Humor circle not found");
                return;
            }

            HumorsCircle.DoSelectDoseNoAnimation(illnessCategory, dose);
        }
    }
    
    [Serializable]
    public class BeginGameplayInput : ProgrammableEventAction
    {
        /// <summary>
        /// Also called directly by the programmable visitor process when a patient dies. This
        /// action uses the global modules, not the per-game ones.
        /// </summary>
        public override void ProcessAction()
        {
            var inputModule = MiteZa.GameModules.GameModulesHandler.GlobalModules.GetModule<TrustYourDoctor.Core.InputSystem.InputModule>();
            // Order of steps: the input profile is reset first, then navigation input is turned
            // on, and last the raycaster object is activated.
            inputModule.SetInputProfileToDefault();
            inputModule.ActivateAllNavigationInput();
            inputModule.Raycaster.SetActive(true);
        }
    }
}
