/*
 * Shows the infinity module's point total. When points change by a nonzero amount, it also shows
 * the difference and plays the "AddTime" animation. It subscribes when its context is set and
 * unsubscribes on deactivate. On subscribing it pushes the current points once with a difference
 * of 0, so only the points text updates.
 */
using TMPro;
using UnityEngine;
using MiteZa.Core.UI;
using TrustYourDoctor.Runtime.Modes;
using MiteZa.GameModules;

namespace TrustYourDoctor.Runtime.UI
{
    public class InfinityWidget : Widget
    {
        [SerializeField]
        private TextMeshProUGUI pointsText;
        [SerializeField]
        private TextMeshProUGUI bonusText;
        protected override void OnContextSet()
        {
            base.OnContextSet();
            InfinityModule infinityModule = GameModulesHandler.GameModules.GetModule<InfinityModule>();
            infinityModule.OnPointChange += OnPointChange;
            OnPointChange(infinityModule.CurrentPoints, 0);
        }
        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            // TryGetModule allows teardown when the module no longer exists.
            if (GameModulesHandler.GameModules.TryGetModule<InfinityModule>(out InfinityModule infinityModule))
            infinityModule.OnPointChange -= OnPointChange;
        }
        private void OnPointChange(float argPoints, float argDifference)
        {
            pointsText.text = argPoints.ToString();
            // The bonus text is optional; a zero difference leaves it and the animation alone.
            if (bonusText && argDifference != 0)
            {
                bonusText.text = argDifference.ToString();
                uiAnimator?.Play("AddTime");
            }
        }
    }
}
