/*
 * Holds a serializable list of actions and, when the result is processed, runs each action's
 * Process in list order.
 */
using TrustYourDoctor.GameActions;
using UnityEngine;

namespace TrustYourDoctor.StorySystem
{
    [System.Serializable]
    public class CalendarEventResult
    {
        public PolymorphList<IAction> resultActions = new PolymorphList<IAction>();
        
        public void ProcessResult()
        {
            foreach(IAction action in resultActions)
                action.Process();
        }
    }
}
