/*
 * Coroutine yield that keeps waiting from the moment it is built until the minigame bus raises
 * OnMinigameEnd. It subscribes in its constructor, so it must be created before that event fires.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.MiniEvents;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Core.Minigames
{
    public class MinigameAwaiter : CustomYieldInstruction
    {
        public bool IsMinigameState { get; private set; }

        public override bool keepWaiting => IsMinigameState;

        public MinigameAwaiter()
        {
            IsMinigameState = true;
            GameModulesHandler.GameModules.GetModule<EventGameModule>().MinigameEventBus.OnMinigameEnd += MinigameEnded;
        }

        private void MinigameEnded()=>IsMinigameState = false;
        
    }
}
