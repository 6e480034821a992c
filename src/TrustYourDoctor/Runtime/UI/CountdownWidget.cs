/*
 * Shows the countdown module's remaining time as MM:SS. When time is added or removed, it briefly
 * swaps that label for a signed bonus label. Handlers are subscribed when the widget's context is
 * set and removed in OnDisable. The time-added handler reuses the tick handler to refresh the main
 * label before it plays the "AddTime" animation.
 */
#region

using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TMPro;
using TrustYourDoctor.Core.Countdown;
using UnityEngine;

#endregion

namespace TrustYourDoctor.Runtime.UI
{
    public class CountdownWidget : Widget
    {
        [SerializeField]
        private TextMeshProUGUI timerText;

        [SerializeField]
        private TextMeshProUGUI timeBonusText;

        protected override void OnContextSet()
        {
            base.OnContextSet();

            // This placeholder shows until the first tick or time change arrives.
            timerText.text = "--:--";
            var countdownModule = GameModulesHandler.GameModules.GetModule<CountdownModule>();
            countdownModule.OnCountdownTick += OnCountdownTick;
            countdownModule.OnCountdownTimeAdded += OnTimeAdded;
        }

        private void OnTimeAdded(float argTimeIncrease, float argTotalSeconds)
        {
            // The main label is refreshed even for a zero change or when no bonus label is
            // assigned; only the bonus animation is skipped then.
            OnCountdownTick(argTotalSeconds);

            if (argTimeIncrease == 0 || !timeBonusText)
                return;

            // A negative change is negated before formatting, so the sign is written once: -30
            // becomes "-" plus the formatted 30 seconds.
            timeBonusText.text = argTimeIncrease > 0 ? "+" + argTimeIncrease.SecondsTo_MM_SS() : "-" + (-argTimeIncrease).SecondsTo_MM_SS();
            timerText.gameObject.SetActive(false);
            timeBonusText.gameObject.SetActive(true);

            // This replaces any earlier end callback, so the timer label comes back and the bonus
            // label hides when this animation ends.
            uiAnimator.onAnimationEnd = () =>
            {
                timerText.gameObject.SetActive(true);
                timeBonusText.gameObject.SetActive(false);
            };
            uiAnimator.Play("AddTime");
        }

        private void OnDisable()
        {
            // TryGetModule keeps the unsubscription from depending on the countdown module still
            // being registered when the widget is disabled.
            if (GameModulesHandler.GameModules.TryGetModule(out CountdownModule module))
            {
                module.OnCountdownTick -= OnCountdownTick;
                module.OnCountdownTimeAdded -= OnTimeAdded;
            }
        }

        private void OnCountdownTick(float argCountdown)
        {
            timerText.text = argCountdown.SecondsTo_MM_SS();
        }
    }
}
