/*
 * Credits screen whose close button undoes the UI module's most recent widget command.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class CreditsWidget : Widget
    {
        [SerializeField] private Button closeButton;

        protected override void OnContextSet()
        {
            base.OnContextSet();

            // Listeners are cleared first so that setting the context again does not stack
            // duplicate undo handlers.
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(() => { GameModulesHandler.GlobalModules.GetModule<UIModule>().widgetCommand.Undo(); });
        }
    }
}
