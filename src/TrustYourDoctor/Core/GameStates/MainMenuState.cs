/*
 * Main menu state. Enter shows the main menu widget and clears the current save-map node; Exit
 * hides the widget.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.SaveMap;
using UnityEngine;

namespace TrustYourDoctor.Core.GameStates
{
    public class MainMenuState : GameState
    {
        public override void Enter()
        {
            GameModulesHandler.GlobalModules.GetModule<UIModule>().ShowWidgetAtOnce("MainMenuUI");
            // Passing null leaves no save node selected while the menu is open.
            GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().SetCurrentNode(null);
        }

        public override void Exit()
        {
            GameModulesHandler.GlobalModules.GetModule<UIModule>().HideWidgetAtOnce("MainMenuUI");
        }
    }
}
