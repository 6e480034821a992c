/*
 * Draws the doctor's sanity and reputation as two horizontal bars on a 0–100 scale. Each bar has a
 * handle placed at the value and tinted from a shared gradient, plus a translucent strip that
 * spans from the day's starting value to the current one. SetDoctorStats reads current values from
 * the sanity and reputation modules, and the day-start values come from the daily records module.
 * Sanity is drawn inverted (100 minus the value), and its state icon is picked from the sprite
 * array by that inverted value.
 */
using MiteZa.GameModules;
using Evdevel.Extensions;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Reputation;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;
using UnityEngine.UI;

public class DoctorStatsBlock : MonoBehaviour
{
    [Header("Handles")]
    [SerializeField] private Gradient handleColorGradient;
    
    [Header("Sanity")]
    [SerializeField] private Sprite[] sanityStateSprites;
    [SerializeField] private RectTransform sanitySliderHandle;
    [SerializeField] private Image sanityStateIcon;
    [SerializeField] private Image sanitySliderImage;
    [SerializeField] private RectTransform sanitySliderRect;
    [SerializeField] private Image sanityChangeImage;
    
    [Header("Reputation")]
    [SerializeField] private RectTransform reputationSliderRect;
    [SerializeField] private RectTransform reputationSliderHandle;
    [SerializeField] private Image reputationHandleImage;
    [SerializeField] private Image reputationChangeImage;
    
    public void SetDoctorStats()
    {
        var sanityModule = GameModulesHandler.GameModules.GetModule<SanityModule>();
        SetSanitySliderValue(sanityModule.SanityValue);
        var reputationModule = GameModulesHandler.GameModules.GetModule<ReputationModule>();
        SetReputationSliderValue(reputationModule.Reputation);
    }

    private void SetSanitySliderValue(float sanityValue)
    {
        // Inverting means higher sanity sits further left, e.g. sanity 70 is drawn at 30.
        sanityValue = 100 - sanityValue;
        // The 0–100 range is split into one band per sprite. With 4 sprites each band is 25 wide,
        // so 30 gives step 1; 100 gives step 4, which the clamp below turns into the last index,
        // 3.
        var step = (int)(sanityValue / (100f / sanityStateSprites.Length));
        var finalIndex = Mathf.Clamp(step, 0, sanityStateSprites.Length - 1);
        sanityStateIcon.sprite = sanityStateSprites[finalIndex];
        var handleNormalizedValue = sanityValue.Normalized(0, 100);
        var anchorValue = new Vector2(handleNormalizedValue, 0.5f);
        // Setting anchorMin and anchorMax to the same point pins the handle at that fraction of
        // the bar's width. Zeroing the x offset puts it exactly there and keeps its vertical
        // offset.
        sanitySliderHandle.anchorMin = anchorValue;
        sanitySliderHandle.anchorMax = anchorValue;
        sanitySliderHandle.anchoredPosition = new Vector2(0, sanitySliderHandle.anchoredPosition.y);
        sanitySliderImage.color = handleColorGradient.Evaluate(handleNormalizedValue);

        var dailyRecordsGameModule = GameModulesHandler.GameModules.GetModule<DailyRecordsGameModule>();
        // The day-start sanity is inverted the same way, so the strip is measured on the same
        // flipped scale as the handle.
        SetChangeAmountOfSlider(sanityChangeImage, sanitySliderRect, 100 - dailyRecordsGameModule.DayStartSanity, sanityValue);
    }
    
    private void SetReputationSliderValue(float reputationValue)
    {
        var handleNormalizedValue = reputationValue.Normalized(0, 100);
        var anchorValue = new Vector2(handleNormalizedValue, 0.5f);
        reputationSliderHandle.anchorMin = anchorValue;
        reputationSliderHandle.anchorMax = anchorValue;
        // Unlike the sanity handle, the reputation handle's whole offset is zeroed, vertical
        // included.
        reputationSliderHandle.anchoredPosition = Vector2.zero;
        reputationHandleImage.color = handleColorGradient.Evaluate(handleNormalizedValue);

        var dailyRecordsGameModule = GameModulesHandler.GameModules.GetModule<DailyRecordsGameModule>();
        SetChangeAmountOfSlider(reputationChangeImage, reputationSliderRect, dailyRecordsGameModule.DayStartReputation, reputationValue);
    }

    /// <summary>
    /// The left pivot makes the strip grow rightward from its anchor. Start and end are swapped
    /// when the value fell, so the width is never negative; the colour is the gradient's end for a
    /// rise and its start for a fall, at 0.8 alpha. For example, 40 to 55 on a 200-wide bar anchors
    /// at 0.4, is 30 wide and takes the end colour. 50 to 30 anchors at 0.3, is 40 wide and takes
    /// the start colour. For sanity, rise and fall refer to the inverted values.
    /// </summary>
    private void SetChangeAmountOfSlider(Image argChangeImage, RectTransform argContainer, float argStartValue, float argEndValue)
    {
        argChangeImage.rectTransform.pivot = new Vector2(0, 0.5f);
        var start = argStartValue;
        var end = argEndValue;
        var col = handleColorGradient.Evaluate(1f);
        if (argEndValue < argStartValue)
        {
            start = argEndValue;
            end = argStartValue;
            col = handleColorGradient.Evaluate(0f);
        }
        var startAmount = start.Normalized(0, 100);
        var width = (end.Normalized(0, 100) - startAmount) * argContainer.rect.width;
        var anchorValue = new Vector2(startAmount, 0.5f);
        argChangeImage.rectTransform.anchorMin = anchorValue;
        argChangeImage.rectTransform.anchorMax = anchorValue;
        argChangeImage.rectTransform.anchoredPosition = new Vector2(0, argChangeImage.rectTransform.anchoredPosition.y);
        argChangeImage.rectTransform.sizeDelta = new Vector2(width, argChangeImage.rectTransform.sizeDelta.y);
        argChangeImage.color = new Color(col.r, col.g, col.b, .8f);
    }
}
