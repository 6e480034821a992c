/*
 * A dialog driven by a Context that holds a text key and two optional callbacks. OnContextSet
 * rebinds both buttons and then sets the text. Activation and deactivation register and unregister
 * the widget with UI navigation, starting on the yes button. Each handler's Undo hides whichever
 * widget is on top of the command's stack.
 */
using System;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    /// <summary>
    /// Confirmation dialog. Each button runs its action from the context and closes the top
    /// widget.
    /// </summary>
    public class YesNoWidget : Widget, INavigationIntiator
    {
        /// <summary>
        /// Either action may be null. A null phaseKey leaves the text unchanged.
        /// </summary>
        public class Context
        {
            public string phaseKey;
            public Action yesAction;
            public Action noAction;
        }

        private Context _context;
        [SerializeField] private LocalizedText phaseText;
        [SerializeField] private Button yes;
        [SerializeField] private Button no;

        protected override void OnContextSet()
        {
            // Any other context type throws before any button is rebound.
            if (ContextObject is not Context context)
            {
                throw new Exception($"Context of YesNoWidget must be {typeof(Context).FullName}");
            }

            _context = context;
            
            // Listeners are cleared so that a reused widget never runs callbacks from a previous
            // context.
            yes.onClick.RemoveAllListeners();
            yes.onClick.AddListener(() =>
            {
                // Undo runs before the action, so a widget the action opens stays on top of the
                // stack.
                var yesAction = _context.yesAction;
                GameModulesHandler.GlobalModules.GetModule<UIModule>().widgetCommand.Undo();
                yesAction?.Invoke();
            });
            
            no.onClick.RemoveAllListeners();
            no.onClick.AddListener(() =>
            {
                // The action comes from _context at click time, not at binding time, and is taken
                // before Undo like the yes handler.
                var noAction = _context.noAction;
                GameModulesHandler.GlobalModules.GetModule<UIModule>().widgetCommand.Undo();
                noAction?.Invoke();
            });
            
            UpdateUI();
        }

        private void UpdateUI()
        {
            // With no key, the text keeps whatever it showed before.
            if (_context.phaseKey != null)
            {
                phaseText.SetKey(_context.phaseKey);
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputModule.UINavigation.RegisterNavigator(this);
        }

        protected override void OnDeactivate()
        {
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputModule.UINavigation.UnregisterNavigator(this);
        }

        /// <summary>
        /// Keyboard and gamepad navigation starts on the yes button.
        /// </summary>
        public Behaviour FirstSelectableObject => yes;
        public void OnMoveToBack() { }
        public void OnMoveToFront() { }
    }
}
