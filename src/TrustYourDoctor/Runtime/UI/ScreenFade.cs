/*
 * Covers and uncovers the screen by tweening a full-screen image's alpha with DOTween.
 * StartFadeInOutEffect builds one sequence: fade to opaque, run an optional callback while
 * covered, wait, fade back, then hide the widget registered as "ScreenFade". FadeIn and FadeOut
 * are single tweens that ignore Unity's time scale through SetUpdate(true), so they keep running
 * while time is paused. The sequence does not use SetUpdate. FadeOut also deactivates the image
 * when it finishes. GetWidget returns the registered instance, showing it first if the UI module
 * has none.
 */
using System;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.Extensions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class ScreenFade : Widget
    {
        [SerializeField] private Image fadedScreenImage;
        public void StartFadeInOutEffect(float fadeDuration, float waitDuration, Action actionBetweenFades = null)
        {
            var sequence = DOTween.Sequence();
            fadedScreenImage.gameObject.SetActive(true);
            // Alpha is reset to 0 so the fade always starts from transparent, whatever a previous
            // fade left behind.
            fadedScreenImage.color = fadedScreenImage.color.SetAlpha(0f);
            sequence.Append(fadedScreenImage.DOFade(1f, fadeDuration));
            if (actionBetweenFades != null)
            {
                // The callback runs when the image is fully opaque, so any scene change it makes
                // is hidden behind the fade.
                sequence.AppendCallback(() => actionBetweenFades());
            }
            sequence.AppendInterval(waitDuration);
            sequence.Append(fadedScreenImage.DOFade(0f, fadeDuration));
            sequence.AppendCallback(() =>
            {
                var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
                uiModule.HideWidget("ScreenFade");
            });
            sequence.Play();
        }
        
        public void FadeIn(float fadeDuration, Action onComplete = null)
        {
            fadedScreenImage.gameObject.SetActive(true);
            fadedScreenImage.color = fadedScreenImage.color.SetAlpha(0f);
            fadedScreenImage.DOFade(1f, fadeDuration).OnComplete(() => onComplete?.Invoke()).SetUpdate(true);
        }
        
        public void FadeOut(float fadeDuration, Action onComplete)
        {
            fadedScreenImage.gameObject.SetActive(true);
            // Starts from full opacity even if the image was transparent, so the fade always runs
            // the full range.
            fadedScreenImage.color = fadedScreenImage.color.SetAlpha(1f);
            fadedScreenImage.DOFade(0f, fadeDuration).OnComplete(() =>
            {
                fadedScreenImage.gameObject.SetActive(false);
                onComplete?.Invoke();
            }).SetUpdate(true);
        }

        public void Hide()
        {
            fadedScreenImage.gameObject.SetActive(false);
        }

        public static ScreenFade GetWidget()
        {
            var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            
            // If the lookup fails, the widget is shown immediately and then looked up again.
            if (!uiModule.GetWidget<ScreenFade>("ScreenFade", out var widget))
            {
                uiModule.ShowWidgetAtOnce("ScreenFade");
                
                uiModule.GetWidget<ScreenFade>("ScreenFade", out widget);
            }

            return widget;
        }
    }
}
