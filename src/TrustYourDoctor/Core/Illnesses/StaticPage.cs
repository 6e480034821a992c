/*
 * Codex page whose UI prefab is looked up by a fixed widget name in the IllnessCodexGameModule's
 * page database each time PageUIPrefab is read. Its context type adds nothing to PageContext.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;

namespace TrustYourDoctor.Core.Illnesses
{
    public class StaticPage: CodexPageInfo
    {
        private readonly string _widgetName;

        public StaticPage(string argWidgetName)
        {
            _widgetName = argWidgetName;
        }
        

        protected override Widget PageUIPrefab => GameModulesHandler
            .GameModules
            .GetModule<IllnessCodexGameModule>()
            .codexPagesUIDatabase
            .GetWidgetInfo(_widgetName)
            .widgetPrefab;

        public sealed class StaticPageContext: PageContext
        {
        }
    }
}
