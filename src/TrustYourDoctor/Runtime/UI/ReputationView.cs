/*
 * Shows the total reputation change summed over the daily records. It also animates a handle
 * across its parent from the reputation before that change to the current value. Reputation is
 * divided by 100 to become an anchor fraction.
 */
using MiteZa.GameModules;
using DG.Tweening;
using System.Linq;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Reputation;
using TMPro;
using UnityEngine;
using TrustYourDoctor.Runtime.Weather;

namespace TrustYourDoctor.Runtime.UI
{
    public class ReputationView : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text reputationText;
        [SerializeField]
        private RectTransform reputationHandle;
        public void SetReputation()
        {
            float totalChange = GameModulesHandler.GameModules.GetModule<DailyRecordsGameModule>().DailyRecords.Sum(x => x.reputationChange);
            // Uses the positive, negative and zero sections: 2.5 shows as "+2.5", -3 as "-3", and
            // 0 as "0".
            reputationText.text = totalChange.ToString("+0.#;-0.#;0");
            ReputationModule reputationModule = GameModulesHandler.GameModules.GetModule<ReputationModule>();
            // For example, reputation 60 with a total change of +10 starts the handle at anchor
            // 0.5 and moves it to 0.6.
            float oldReputation = (reputationModule.Reputation - totalChange) / 100f;
            reputationHandle.anchorMin = new Vector2(oldReputation, 0.5f);
            reputationHandle.anchorMax = new Vector2(oldReputation, 0.5f);
            reputationHandle.anchoredPosition = Vector2.zero;
            float newReputation = reputationModule.Reputation / 100f;
            // Stopping earlier tweens first means a repeated call starts again from the old value
            // instead of mixing two animations.
            reputationHandle.DOKill();
            // Both anchors and the position move together over 0.5 seconds, so the handle stays
            // centred on its anchor point.
            DOTween.Sequence().
                     Append(reputationHandle.DOAnchorMax(new Vector2(newReputation, 0.5f), 0.5f)).
                     Join(reputationHandle.DOAnchorMin(new Vector2(newReputation, 0.5f), 0.5f)).
                     Join(reputationHandle.DOAnchorPos(new Vector2(0, 0), 0.5f));
        }
    }
}
