/*
 * A game module that holds the story calendar, which is set through Setup.
 */
using MiteZa.GameModules;

namespace TrustYourDoctor.StorySystem
{
	public class GameStoryModule : GameModule
	{
		public StoryCalendar dayCalendar;

		public void Setup(StoryCalendar dayCalendar)
		{
			this.dayCalendar = dayCalendar;
		}
	}
}
