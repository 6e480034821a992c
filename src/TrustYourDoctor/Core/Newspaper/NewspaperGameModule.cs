/*
 * Shows the day's newspaper. It filters the current day's news in the story calendar by each
 * item's conditions and displays the highest-priority one as a popup widget. The shown template is
 * remembered so that CloseNewspaper hides the same widget and restores the default input profile.
 */
using MiteZa.GameModules;
using MiteZa.Core.UI;
using System.Linq;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.InputSystem;
using TrustYourDoctor.StorySystem;
namespace TrustYourDoctor.Core.Newspaper
{
    public class NewspaperGameModule : GameModule
    {
        private string lastNewspaper;
        public override void Start()
        {
        }

        public override void End()
        {
        }

        private void OnStateChanged(DayState argState)
        {
        }
        public bool TryShowNewspaper()
        {
            NewsInfo[] avaliblNews = GameModulesHandler.GameModules.GetModule<GameStoryModule>().
                dayCalendar.GetCurrentDayNodes().dailyNews
                .Where(x => x.IsConditionsIsTrue()).ToArray();

            if (!avaliblNews.Any())
                return false;

            int maxprior = int.MinValue;
            NewsInfo actualNews = null;

            foreach (NewsInfo info in avaliblNews)
            {
                // Strict comparison means that on equal priority the item listed first in the
                // calendar wins.
                if(info.priority > maxprior)
                {
                    maxprior = info.priority;
                    actualNews = info;
                }
            }

            // Stays null only when every available item has priority int.MinValue, because none
            // can exceed the starting value.
            if (actualNews == null)
                return false;

            ShowNewspaper(actualNews);

            return true;
        }
        private void ShowNewspaper(NewsInfo newsInfo)
        {
            // Input switches to the popup profile before the widget appears; CloseNewspaper
            // switches it back.
            GameModulesHandler.GlobalModules.GetModule<InputModule>().SetInputProfile<PopupInputProfile>();
            GameModulesHandler.GlobalModules.GetModule<UIModule>().ShowWidgetAtOnce(newsInfo.template, newsInfo);
            lastNewspaper = newsInfo.template;
        }

        public void CloseNewspaper()
        {
            GameModulesHandler.GlobalModules.GetModule<InputModule>().SetInputProfileToDefault();
            GameModulesHandler.GlobalModules.GetModule<UIModule>().HideWidget(lastNewspaper);
        }
    }
}
