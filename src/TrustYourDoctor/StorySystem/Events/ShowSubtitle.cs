/*
 * Tutorial action that shows the "TutorialSubtitles" widget with localized text. HideSubtitle
 * hides it using the same key.
 */
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class ShowSubtitle : TutorialEventActions
    {
        [SerializeField] private LocalizedField subtitleText;
        
        public override void ProcessAction()
        {
            GameModulesHandler.GlobalModules.GetModule<UIModule>().ShowWidget("TutorialSubtitles", subtitleText);
        }
    }
}
