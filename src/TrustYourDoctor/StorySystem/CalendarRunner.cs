/*
 * Walks the event nodes the story calendar gives for the current day, fixed when the runner is
 * built. storyIndex is a cursor shared by both Try methods. Each scans forward from the cursor for
 * the first eligible node and moves the cursor just past it, so nodes passed over are not
 * revisited. StoryEventsRemained looks ahead from the same cursor without moving it.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.StorySystem.Nodes;
using TrustYourDoctor.Core.Utilities;

namespace TrustYourDoctor.StorySystem
{
    public class CalendarRunner
    {
        public int StoryEventIndex => storyIndex;
        /// <summary>
        /// True once the cursor has passed the last node, whether or not those nodes ran.
        /// </summary>
        public bool IsEnded => storyIndex >= _dayNodes.eventNodes.Count;

        public int storyIndex;

        private readonly StoryCalendar _calendar;
        private readonly DayEventsContainer _dayNodes;
        private readonly int _day;

        public CalendarRunner(StoryCalendar argCalendar, int argInitialStoryIndex = 0)
        {
            storyIndex = argInitialStoryIndex;
            _calendar = argCalendar;

            var day = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay();
            _dayNodes = _calendar.GetDayNodes(day);
        }

        public bool TryCallNextEvent(out FlowNode argNode)
        {
            argNode = null;
            for (int eventIndex = storyIndex; eventIndex < _dayNodes.eventNodes.Count; eventIndex++)
            {
                if (_dayNodes.eventNodes[eventIndex].CheckConditions())
                {
                    argNode = _dayNodes.eventNodes[eventIndex];
                    // Example: with the cursor at 2, node 2 fails its conditions and node 3
                    // passes, so node 3 is returned and the cursor becomes 4.
                    storyIndex = eventIndex + 1;
                    break;
                }
            }

            // The random state is reseeded from the game seed plus the cursor on every call, found
            // or not, so the seed depends only on those two values.
            RandomUtility.InitState(GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetSeed() + storyIndex);
            return argNode != null;
        }

        public bool TryCallNextStoryEvent(out FlowNode argNode)
        {
            argNode = null;
            // Same scan as TryCallNextEvent, but non-story nodes are passed over and no reseed
            // happens.
            for (int eventIndex = storyIndex; eventIndex < _dayNodes.eventNodes.Count; eventIndex++)
            {
                if (_dayNodes.eventNodes[eventIndex].isStoryNode && _dayNodes.eventNodes[eventIndex].CheckConditions())
                {
                    argNode = _dayNodes.eventNodes[eventIndex];
                    storyIndex = eventIndex + 1;
                    break;
                }
            }

            return argNode != null;
        }

        public bool StoryEventsRemained()
        {
            for (int j = storyIndex; j < _dayNodes.eventNodes.Count; j++)
            {
                if (_dayNodes.eventNodes[j].CheckConditions() && _dayNodes.eventNodes[j].isStoryNode)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
