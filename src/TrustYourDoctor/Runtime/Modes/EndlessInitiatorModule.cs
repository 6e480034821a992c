/*
 * If gameplay is already the current state, the widget appears at Start; otherwise it waits for
 * the first switch into gameplay. Finishing the signature sets IsSigned, and Finish hides the
 * widget and ends this module at the end of the frame.
 */
using MiteZa.Core;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Runtime.EventsBus;

namespace TrustYourDoctor.Runtime.Modes
{
    /// <summary>
    /// Module reponsible for asking for signature before the game starts in endless modes
    /// </summary>
    public class EndlessInitiatorModule : GameModule
    {
        private bool isSigned;
        
        public bool IsSigned => isSigned;
        
        public override void Start()
        {
            var gameStateModule = GameModulesHandler.GlobalModules.GetModule<GameStatesModule>();
            if (gameStateModule.gameStateMachine.CurrentState is GameplayState)
            {
                ShowSignatureModal();
            }
            else
            {
                // The handler unsubscribes on its first gameplay state, so the widget is shown
                // only once.
                gameStateModule.gameStateMachine.CurrentStateChanged += OnStateChanged;
            }
        }

        private void OnStateChanged(GameState state)
        {
            if (state is GameplayState)
            {
                GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentStateChanged -= OnStateChanged;
                ShowSignatureModal();
            }
        }

        private void ShowSignatureModal()
        {
            // The listener is attached before the widget opens, and OnSignEnd detaches it after
            // the first completion.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InteractableEventBus.OnSignDefineEnd += OnSignEnd;
            GameModulesHandler.GlobalModules.GetModule<UIModule>().ShowWidget("EndlessDefineSignature");
        }

        private void OnSignEnd(string argSign)
        { 
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InteractableEventBus.OnSignDefineEnd -= OnSignEnd;
            isSigned = true;
        }
        
        public void Finish()
        {
            GameModulesHandler.GlobalModules.GetModule<UIModule>().HideWidgetAtOnce("EndlessDefineSignature");
            
            // EndModule is deferred to the end of the frame rather than run inside this call,
            // while the widget is hidden at once.
            Singleton<GameModuleManager>.Instance.DoAtTheEndOfFrame(() =>
            {
                GameModulesHandler.GameModules.EndModule(this);
            });
        }
    }
}
