/*
 * Tutorial action that broadcasts the configured indicator names on the codex book event bus. The
 * bus's listeners decide what the indicators do.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class SetCodexIndicator : TutorialEventActions
    {
        [SerializeField] private string[] indicators;
        
        public override void ProcessAction()
        {
            GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.InvokeIndicatorChanged(indicators);
        }
    }
}
