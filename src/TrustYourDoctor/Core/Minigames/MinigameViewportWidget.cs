/*
 * Viewport widget for a minigame. Its context object must be a MinigameManager, or it throws. The
 * exit button is hidden unless the manager asks for an explicit close button; otherwise clicking
 * the button starts the minigame unload through MinigameModule.
 */
using MiteZa.Core.UI;
using TrustYourDoctor.Core.InputSystem;
using MiteZa.GameModules;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Core.Minigames
{
    public class MinigameViewportWidget : Widget
    {
        [SerializeField]
        private Button exitButton;

        protected override void OnContextSet()
        {
            if (ContextObject is not MinigameManager minigameMan) 
                throw new System.Exception("Expected MinigameManager as context for "+ key + " widget");
            
            if (!minigameMan.HasExplicitCloseButton)
                exitButton.gameObject.SetActive(false);
            else
                exitButton.onClick.AddListener(GameModulesHandler.GameModules.GetModule<MinigameModule>().BeginUnloadMinigame);
        }
    }
}
