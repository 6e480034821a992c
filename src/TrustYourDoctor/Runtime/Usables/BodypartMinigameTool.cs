/*
 * Base class for tools whose usage runs a minigame. The usage coroutine asks the minigame module
 * to load the minigame named by the subclass, with its widget and context. It then calls UseTick
 * once per frame while the minigame is active and calls OnGameOver when it stops.
 */
using System.Collections;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.Minigames;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Usables
{
    public abstract class BodypartMinigameTool<TDropTarget> : BodypartTargetedUsable<TDropTarget> where TDropTarget : DropTarget
    {
        protected abstract string MinigameToStart { get; }
        protected virtual string CustomWidget => string.Empty;
        protected abstract MinigameContext MinigameArgs { get; }
        public abstract ScriptableObject ToolDataReference { get; }

        public override IEnumerator E_UsageLoop()
        {
            var mm = GameModulesHandler.GameModules.GetModule<MinigameModule>();

            // MinigameArgs is read here once, so the context reflects the state at the moment of
            // use.
            mm.BeginLoadMinigame(MinigameToStart, CustomWidget, MinigameArgs);

            // Runs one tick per frame. The loop ends at the first frame where the module reports
            // no active minigame.
            while (mm.IsMinigameActive)
            {
                UseTick();
                yield return null;
            }

            OnGameOver();
        }

        protected virtual void OnGameOver()
        {
        }

        protected virtual void UseTick()
        {
        }
    }
}
