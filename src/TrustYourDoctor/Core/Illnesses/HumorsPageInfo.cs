/*
 * Codex page using the "Humors" widget prefab from the codex UI database, with a context carrying
 * only the base page number and key.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Illnesses
{
    public class HumorsPageInfo : CodexPageInfo
    {
        public sealed class HumorsPageContext : PageContext
        {
        }

        protected override Widget PageUIPrefab => GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().codexPagesUIDatabase.GetWidgetInfo("Humors").widgetPrefab;
    }
}
