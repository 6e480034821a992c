/*
 * Comics cutscene scene. Playing it shows the comics widget with this scene as context, shows the
 * subtitle widget with the scene subtitle, optionally starts an FMOD sound, then runs the widget's
 * panel-by-panel animation. Afterwards it hides the widget, waits for its animator, and stops
 * looping audio with a fade-out. It then waits while the audio plays and finally hides the
 * subtitles. EStop tears down the same widgets and audio at once.
 */
using System;
using System.Collections;
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using FMOD.Studio;
using FMODUnity;
using Evdevel.UI.Animator;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using Debug = UnityEngine.Debug;
using PLAYBACK_STATE = FMOD.Studio.PLAYBACK_STATE;

namespace TrustYourDoctor.Core.Cutscene
{
    [Serializable]
    public class ComicsStoryScene : StoryScene
    {
        private const string WidgetName = "Comics_story_widget";
        /// <summary>
        /// Event for starting the scenes sounds
        /// </summary>
        public EventInstance audioInstance;
        public StorySprite[] storySprites = Array.Empty<StorySprite>();
        /// <summary>
        /// The total length is the sum of the panel durations; for example, panels of 2, 3 and 1.5
        /// seconds give 6.5.
        /// </summary>
        public override float WaitTime => storySprites.Sum(x => x.duration);

        public override IEnumerator EPlayScene()
        {
            UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            uiModule.ShowWidgetAtOnce(WidgetName, this);
            if (!uiModule.GetWidget(WidgetName, out ComicsCutsceneWidget comicsCutsceneWidget))
            {
                throw new Exception("Comics_story_widget is not ComicsCutsceneWidget");
            }
            uiModule.ShowWidgetAtOnce("Cutscene_subtitle");
            uiModule.GetWidget("Cutscene_subtitle", out CutsceneSubtitleWidget warningsWidget);
            warningsWidget.SetSubtitle(subtitle);
            #region Audio
            // This defaults to true, so the fade-out stop below is skipped when no sound event is
            // set.
            bool oneShot = true;
            if (!soundEvent.IsNull)
            {
                audioInstance = RuntimeManager.CreateInstance(soundEvent);
                audioInstance.start();
                audioInstance.release();
                // One-shot events end on their own; any other event is stopped explicitly once the
                // animation is over.
                RuntimeManager.GetEventDescription(soundEvent).isOneshot(out oneShot);
            }
            #endregion
            yield return comicsCutsceneWidget.EComicsAnimation();
            uiModule.HideWidgetAtOnce(WidgetName);
            yield return new WaitWhile(() => comicsCutsceneWidget.uiAnimator.IsPlaying);
            if (!oneShot)
            {
                audioInstance.stop(STOP_MODE.ALLOWFADEOUT);
            }
            // A released instance that has finished is freed, so a non-OK result also ends this
            // wait instead of keeping it open.
            yield return new WaitWhile(() => {
                FMOD.RESULT result = audioInstance.getPlaybackState(out PLAYBACK_STATE state);
                return result == FMOD.RESULT.OK && state == PLAYBACK_STATE.PLAYING;
            });
            uiModule.HideWidgetAtOnce("Cutscene_subtitle");
        }

        public override IEnumerator EStop()
        {
            UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            uiModule.GetWidget(WidgetName, out Widget comicsCutsceneWidget);
            uiModule.HideWidgetAtOnce(WidgetName);
            uiModule.HideWidgetAtOnce("Cutscene_subtitle");
            audioInstance.stop(STOP_MODE.IMMEDIATE);
            audioInstance.release();
            // A skip held into the closing fade finds the widget already gone.
            if (comicsCutsceneWidget) yield return new WaitWhile(() => comicsCutsceneWidget.uiAnimator.IsPlaying);
        }

        [Serializable]
        public class StorySprite
        {
            public Sprite storyBoardSprite;
            public LocalizedField subtitle;
            public float duration;
        }
    }
}
