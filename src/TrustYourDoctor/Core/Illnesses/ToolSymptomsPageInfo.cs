/*
 * Codex page using the "ToolSymptoms" widget prefab from the codex UI database, with a context
 * carrying only the base page number and key.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Illnesses
{
    public class ToolSymptomsPageInfo : CodexPageInfo
    {
        public sealed class ToolSymptomsPageContext : PageContext
        {
        
        }
        
        protected override Widget PageUIPrefab => GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().codexPagesUIDatabase.GetWidgetInfo("ToolSymptoms").widgetPrefab;
    }
}
