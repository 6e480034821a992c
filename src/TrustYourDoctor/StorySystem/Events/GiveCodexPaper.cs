/*
 * Story action that adds a codex page, named by paperName, to the illness codex module at runtime
 * through AddPageDynamic.
 */
using MiteZa.GameModules;
using Testing.GlobalTests.Priest;
using TrustYourDoctor.Core.Illnesses;
using UnityEngine;
namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class GiveCodexPaper : ProgrammableEventAction
    {
        [SerializeField] private string paperName;

        public override void ProcessAction()
        {
            GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().AddPageDynamic(paperName);
        }
    }
}
