/*
 * Codex page using the "PhysicalSymptoms" widget prefab from the codex UI database; its context
 * adds a physicalSymptomsBlockIndex to the base page number and key.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Core.Illnesses
{
    public class PhysicalSymptomsPageInfo : CodexPageInfo
    {
        public sealed class PhysicalSymptomsPageContext : PageContext
        {
            public int physicalSymptomsBlockIndex;
        }
        
        protected override Widget PageUIPrefab => GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().codexPagesUIDatabase.GetWidgetInfo("PhysicalSymptoms").widgetPrefab;
}
}
