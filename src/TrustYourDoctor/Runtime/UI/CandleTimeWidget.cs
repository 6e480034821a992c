/*
 * Shows a signed minutes:seconds label and plays the "ShowTime" animation each time the lighting
 * event bus reports light time being added or taken away. It subscribes to the bus in Start and
 * unsubscribes in OnDisable.
 */
using MiteZa.Extensions;
using MiteZa.GameModules;
using Evdevel.UI.Animator;
using TMPro;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI
{
    public class CandleTimeWidget : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI lightBonusText;
        
        [SerializeField]
        private UIAnimator animator;

        private void Start()
        {
            GameModulesHandler.GameModules.GetModule<EventGameModule>().LightingEventBus.OnAddedLightTime += OnLightTimeAdded;
        }

        private void OnDisable()
        {
            // TryGetModule is used here so that disabling does not require the event module to
            // still exist.
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventGameModule))
                eventGameModule.LightingEventBus.OnAddedLightTime -= OnLightTimeAdded;
        }

        private void OnLightTimeAdded(float argIncrement)
        {
            // Only a strictly positive increment gets "+", so zero takes the minus branch and is
            // shown with a leading "-". Negative values are flipped before formatting, so the
            // formatter only ever receives a value of zero or more.
            lightBonusText.text = argIncrement > 0 ? "+" + argIncrement.SecondsTo_MM_SS() : "-" + (-argIncrement).SecondsTo_MM_SS();
            animator.Play("ShowTime");
        }
    }
}
