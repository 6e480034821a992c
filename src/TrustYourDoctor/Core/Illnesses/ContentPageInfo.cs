/*
 * Codex page built from the "Content" widget prefab in the codex UI database; its context adds
 * nothing to the base page number and key.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Illnesses
{
    public class ContentPageInfo : CodexPageInfo
    {
        public sealed class ContentPageContext : PageContext
        {
            
        }

        protected override Widget PageUIPrefab => GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().codexPagesUIDatabase.GetWidgetInfo("Content").widgetPrefab;
    }
}
