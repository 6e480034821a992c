/*
 * A command that keeps a stack of shown widget names so Undo hides them in reverse order. Execute
 * takes the widget name from the first argument and an optional context object from the second,
 * shows the widget and pushes its name. Undo pops and hides the most recent one and does nothing
 * when the stack is empty. Redo does nothing.
 */
using System.Collections.Generic;
using MiteZa.GameModules;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using MiteZa.Core.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class UIWidgetCommand : ICommand
    {
        private Stack<string> _openUIWidgets = new Stack<string>();

        public void Execute(Argument[] argArguments)
        {
            // At least one argument is required, and the first one's string is the widget name.
            string widgetName = argArguments[0].StringValue;
            object widgetContext = null;

            if (argArguments.Length > 1)
            {
                // A null second argument gives a null context.
                widgetContext = argArguments[1]?.ObjectValue;
            }

            var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            uiModule.ShowWidget(widgetName, widgetContext);
                
            // A name is pushed on every Execute, so showing the same widget twice puts it on the
            // stack twice, and each entry needs its own Undo.
            _openUIWidgets.Push(widgetName);
        }

        public void Redo()
        {
        }

        public void Undo()
        {
            if (_openUIWidgets.Count < 1)
            {
                return;
            }

            string widgetToHide = _openUIWidgets.Pop();

            var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            uiModule.HideWidget(widgetToHide);
        }
    }
}
