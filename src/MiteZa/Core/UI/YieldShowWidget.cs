/*
 * Coroutine wait that asks the global UI module to show a widget and keeps waiting until the
 * module reports it shown, then exposes the instance as Result.
 */
using MiteZa.GameModules;
using UnityEngine;

namespace MiteZa.Core.UI
{
    public class YieldShowWidget<TWidget> : CustomYieldInstruction
        where TWidget : Widget
    {
        private UIModule uiModule;

        public TWidget Result;

        public override bool keepWaiting => wait;

        private bool wait = true;
        private readonly string widget;

        public YieldShowWidget(string widget, object context = null)
        {
            if (!GameModulesHandler.GlobalModules.TryGetModule(out uiModule))
            {
                // With no UI module registered, the wait ends at once and Result stays null.
                wait = false;
                return;
            }

            this.widget = widget;
            uiModule.OnWidgetShown += WidgetShown;
            uiModule.ShowWidget(widget, context);
        }

        private void WidgetShown(string argWidget)
        {
            // The requested key only has to end with the shown key; a widget of another type
            // leaves both the wait and the subscription in place.
            if (widget.EndsWith(argWidget) && uiModule.GetWidget(argWidget, out Widget widgetInstance))
            {
                if (widgetInstance is TWidget widgetTInstance)
                {
                    uiModule.OnWidgetShown -= WidgetShown;
                    Result = widgetTInstance;
                    wait = false;
                }
            }
        }

        public void HideWidget()
        {
            uiModule.HideWidget(widget);
        }
    }
}
