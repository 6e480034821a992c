/*
 * Widget that plays a OneVideoStoryScene, which it requires as its context. EVideoAnimation binds
 * a fresh render texture copy to the player and the raw image, prepares and plays the clip, then
 * steps through the scene's subtitle phases. It finishes by waiting out the rest of the video. The
 * texture copy is destroyed when the widget deactivates.
 */
using System;
using System.Collections;
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using Evdevel.UI.Animator;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace TrustYourDoctor.Core.Cutscene
{
    public class OneVideoCutsceneWidget : Widget
    {
        private OneVideoStoryScene _videoStoryScene;
        [SerializeField]
        private VideoPlayer videoPlayer;
        [SerializeField]
        private RawImage rawImage;
        [SerializeField]
        private RenderTexture renderTextureTemplate;

        private RenderTexture _renderTextureInstance;

        protected override void OnContextSet()
        {
            base.OnContextSet();
            if (ContextObject is not OneVideoStoryScene videoStoryScene)
            {
                throw new Exception("ContextObject is not OneVideoStoryScene");
            }
            _videoStoryScene = videoStoryScene;
        }
        protected override void OnDeactivate()
        {
            Destroy(_renderTextureInstance);
        }

        public IEnumerator EVideoAnimation(Action OnVideoPrepared)
        {
            // Each run allocates a new copy; it is released only in OnDeactivate.
            _renderTextureInstance = Instantiate(renderTextureTemplate);
            videoPlayer.targetTexture = _renderTextureInstance;
            rawImage.texture = _renderTextureInstance;
            videoPlayer.clip = _videoStoryScene.videoClip;
            videoPlayer.Prepare();
            yield return new WaitWhile(() => !videoPlayer.isPrepared);
            // The callback runs once preparation completes, just before Play starts.
            OnVideoPrepared?.Invoke();
            videoPlayer.Play();
            #region Subtitle
            UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            float sumPhaseDurations = _videoStoryScene.phases.Select(x => x.duration).Sum();
            // This is the time left after all phases; for example, a 20-second clip with phases of
            // 5 and 8 seconds leaves a 7-second wait. If the phases exceed the clip, the value is
            // negative and the final wait ends at once.
            var remained = videoPlayer.length - sumPhaseDurations;
            foreach (var phase in _videoStoryScene.phases)
            {
                // The subtitle widget is shown and hidden around every phase, so each phase shows
                // only its own subtitle.
                uiModule.ShowWidgetAtOnce("Cutscene_subtitle");
                uiModule.GetWidget("Cutscene_subtitle", out CutsceneSubtitleWidget subtitleWidget);
                subtitleWidget.SetSubtitle(phase.subtitle);
                yield return new WaitForSecondsRealtime(phase.duration);
                uiModule.HideWidgetAtOnce("Cutscene_subtitle");
            }
            yield return new WaitForSecondsRealtime((float)remained);
            #endregion
        }
    }
}
