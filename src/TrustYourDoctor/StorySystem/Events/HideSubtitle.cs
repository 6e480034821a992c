/*
 * Tutorial action that hides the "TutorialSubtitles" widget. The key must match the one
 * ShowSubtitle uses.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class HideSubtitle : TutorialEventActions
    {
        public override void ProcessAction()
        {
            GameModulesHandler.GlobalModules.GetModule<UIModule>().HideWidget("TutorialSubtitles");
        }
    }
}
