/*
 * Cutscene scene for a single video. Playing it shows the video widget with this scene as context
 * and runs the widget's video coroutine. The coroutine's prepare callback shows the scene subtitle
 * and starts the FMOD sound, so both begin with the video. Afterwards the scene hides the widget,
 * waits for its animator, then waits while the sound still plays before hiding the subtitles.
 * EStop removes the widgets and audio immediately.
 */
using System;
using System.Collections;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using FMOD.Studio;
using FMODUnity;
using Evdevel.UI.Animator;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.Video;
using PLAYBACK_STATE = FMOD.Studio.PLAYBACK_STATE;
namespace TrustYourDoctor.Core.Cutscene
{
    [Serializable]
    public class VideoStoryScene : StoryScene
    {
        private const string WidgetName = "Video_story_widget";
        public VideoClip videoClip;
        /// <summary>
        /// Event for starting the scenes sounds
        /// </summary>
        public EventInstance audioInstance;

        /// <summary>
        /// The length equals the clip length, which is also how long the widget waits after
        /// playback starts.
        /// </summary>
        public override float WaitTime => (float)videoClip.length;

        public override IEnumerator EPlayScene() 
        {
            UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            uiModule.ShowWidgetAtOnce(WidgetName, this);
            if (!uiModule.GetWidget(WidgetName, out VideoCutsceneWidget videoCutsceneWidget))
            {
                throw new Exception("Video_story_widget is not VideoCutsceneWidget");
            }
            yield return videoCutsceneWidget.EVideoAnimation(() => {
                    uiModule.ShowWidgetAtOnce("Cutscene_subtitle");
                    uiModule.GetWidget("Cutscene_subtitle", out CutsceneSubtitleWidget subtitleWidget);
                    subtitleWidget.SetSubtitle(subtitle);
                    #region Audio
                    if (!soundEvent.IsNull)
                    {
                        audioInstance = RuntimeManager.CreateInstance(soundEvent);
                        audioInstance.start();
                        // Release marks the instance to be freed once it stops, so a finished
                        // sound no longer yields a valid handle.
                        audioInstance.release();
                    }
                    #endregion
                }
            );
            uiModule.HideWidgetAtOnce(WidgetName);
            yield return new WaitWhile(() => videoCutsceneWidget.uiAnimator.IsPlaying);
            // Any non-OK result, such as from an instance already freed after release, ends this
            // wait just as a non-playing state does.
            yield return new WaitWhile(() => {
                return audioInstance.getPlaybackState(out PLAYBACK_STATE state) == FMOD.RESULT.OK
                    && state == PLAYBACK_STATE.PLAYING;
            });
            uiModule.HideWidgetAtOnce("Cutscene_subtitle");
        }

        public override IEnumerator EStop()
        {
            UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            uiModule.GetWidget(WidgetName, out Widget videoCutsceneWidget);
            uiModule.HideWidgetAtOnce(WidgetName);
            uiModule.HideWidgetAtOnce("Cutscene_subtitle");
            audioInstance.stop(STOP_MODE.IMMEDIATE);
            audioInstance.release();
            // When the widget is found, the stop waits for its animator; otherwise it still yields
            // one frame before ending.
            if (videoCutsceneWidget)
            {
                yield return new WaitWhile(() => videoCutsceneWidget.uiAnimator.IsPlaying);
                yield break;
            }
            yield return null;
        }
    }
}
