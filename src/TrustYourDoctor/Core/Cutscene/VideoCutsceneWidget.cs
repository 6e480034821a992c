/*
 * Widget that plays a VideoStoryScene's clip, which it requires as its context. EVideoAnimation
 * binds a fresh render texture copy to the player and the raw image, prepares and plays the clip,
 * then waits the scene's length in real time. The copy is destroyed on deactivation.
 */
using System;
using System.Collections;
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
    public class VideoCutsceneWidget : Widget
    {
        private VideoStoryScene _videoStoryScene;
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
            if (ContextObject is not VideoStoryScene videoStoryScene)
            {
                throw new Exception("ContextObject is not VideoStoryScene");
            }
            _videoStoryScene = videoStoryScene;
        }
        protected override void OnDeactivate()
        {
            Destroy(_renderTextureInstance);
        }

        public IEnumerator EVideoAnimation(Action OnVideoPrepared)
        {
            _renderTextureInstance = Instantiate(renderTextureTemplate);
            videoPlayer.targetTexture = _renderTextureInstance;
            rawImage.texture = _renderTextureInstance;
            videoPlayer.clip = _videoStoryScene.videoClip;
            videoPlayer.Prepare();
            yield return new WaitWhile(() => !videoPlayer.isPrepared);
            // The callback fires after preparation and before Play; VideoStoryScene uses it to
            // start its subtitle and sound together with the video.
            OnVideoPrepared?.Invoke();
            videoPlayer.Play();
            // The real-time wait keeps running even when the time scale is zero.
            yield return new WaitForSecondsRealtime(_videoStoryScene.WaitTime);
        }
    }
}
