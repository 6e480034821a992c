/*
 * Codex page whose widget is the "CategorySymptoms" entry of the codex UI database; its context
 * adds an IllnessHealthType to the base page number and key.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using UnityEngine;

namespace TrustYourDoctor.Core.Illnesses
{
    public class CategorySymptomsPageInfo : CodexPageInfo
    {
        public sealed class CategorySymptomsPageContext : PageContext
        {
            public IllnessHealthType healthType;
        }
        
        protected override Widget PageUIPrefab => GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().codexPagesUIDatabase.GetWidgetInfo("CategorySymptoms").widgetPrefab;
    }
}
