/*
 * Picks a tutorial hint for the day conclusion screen. A tenth of a second after Start, it finds
 * the first entry whose conditions all evaluate true and sends that entry's indicator keys to the
 * codex book event bus. When the component is destroyed, it sends an empty key array. Entries are
 * checked in list order, so an earlier match wins.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI
{
    public class DayConclusionTutorial : MonoBehaviour
    {
        [SerializeField]
        private List<DayConclusionTutorialInfo> dayConclusionTutorialInfos = new List<DayConclusionTutorialInfo>();

        private System.Collections.IEnumerator Start()
        {
            // The conditions are evaluated a tenth of a second after Start, not in the same frame.
            yield return new WaitForSeconds(0.1f);
            
            var currentInfo =
                dayConclusionTutorialInfos.FirstOrDefault(x =>
                    x.conditions.All(c => c.Evaluate()));

            if (currentInfo == null)
                yield break;
            
            GameModulesHandler.GameModules.GetModule<EventGameModule>().
                CodexBookEventBus.InvokeIndicatorChanged(currentInfo.indicatorKeys);
        }

        private void OnDestroy()
        {
            // Sending an empty array clears whatever indicators this component turned on.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().
                CodexBookEventBus.InvokeIndicatorChanged(new string[] {});

            StopAllCoroutines();
        }
    }

    [System.Serializable]
    public class DayConclusionTutorialInfo
    {
        /// <summary>
        /// Every condition must evaluate true for the entry to be selected.
        /// </summary>
        public PolymorphList<ICondition> conditions;
        public string[] indicatorKeys;
    }
}
