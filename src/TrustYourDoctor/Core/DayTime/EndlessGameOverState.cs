/*
 * Terminal phase of the endless mode: it switches input to the game-over profile and shows the
 * game-over widget immediately.
 */
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using TrustYourDoctor.Runtime.InputSystem;
using MiteZa.Core.Localization;

namespace TrustYourDoctor.Core.DayTime
{
    public class EndlessGameOverState : DayState
    {
        /// <summary>
        /// No following phase is defined for this state.
        /// </summary>
        public override DayState nextState => null;

        public override void Enter()
        {
			base.Enter();

			var inputModule = MiteZa.GameModules.GameModulesHandler.GlobalModules.GetModule<InputModule>();
			inputModule.SetInputProfile<GameOverInputProfile>();

            MiteZa.GameModules.GameModulesHandler.GlobalModules.GetModule<MiteZa.Core.UI.UIModule>().ShowWidgetAtOnce("EndlessGameOver");
		}
    }
}
