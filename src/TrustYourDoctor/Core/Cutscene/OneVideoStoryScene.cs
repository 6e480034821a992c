/*
 * Cutscene scene that plays one video clip with timed subtitle phases. It shows its widget with
 * this scene as context, runs the widget's video coroutine, then hides the widget and waits for
 * its animator to finish. EStop hides the video and subtitle widgets, stops and releases the audio
 * instance, and waits on the animator when the widget is still found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using FMODUnity;
using Evdevel.UI.Animator;
using UnityEngine;
using UnityEngine.Video;
using PLAYBACK_STATE = FMOD.Studio.PLAYBACK_STATE;

namespace TrustYourDoctor.Core.Cutscene
{
    [Serializable]
    public class OneVideoStoryScene : StoryScene
    {
        private const string WidgetName = "OneVideo_story_widget";
        public VideoClip videoClip;
        /// <summary>
        /// Event for starting the scenes sounds
        /// </summary>
        public FMOD.Studio.EventInstance audioInstance;
        /// <summary>
        /// Phase for every segment inside the video
        /// </summary>
        public List<Phase> phases;
        /// <summary>
        /// The scene length is the clip length in seconds, regardless of the phase durations.
        /// </summary>
        public override float WaitTime => (float)videoClip.length;

        public override IEnumerator EPlayScene() 
        {
            UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            uiModule.ShowWidgetAtOnce(WidgetName, this);
            if (!uiModule.GetWidget(WidgetName, out OneVideoCutsceneWidget videoCutsceneWidget))
            {
                throw new Exception("OneVideo_story_widget is not OneVideoCutsceneWidget");
            }
            // The prepare callback does nothing; unlike the other video scene, this play coroutine
            // starts no sound event.
            yield return videoCutsceneWidget.EVideoAnimation(() => {
                }
            );
            uiModule.HideWidgetAtOnce(WidgetName);
            yield return new WaitWhile(() => videoCutsceneWidget.uiAnimator.IsPlaying);
        }

        public override IEnumerator EStop()
        {
            UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            uiModule.GetWidget(WidgetName, out Widget videoCutsceneWidget);
            uiModule.HideWidgetAtOnce(WidgetName);
            uiModule.HideWidgetAtOnce("Cutscene_subtitle");
            audioInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            audioInstance.release();
            // A skip held into the closing fade finds the widget already gone.
            if (videoCutsceneWidget) yield return new WaitWhile(() => videoCutsceneWidget.uiAnimator.IsPlaying);
        }

        /// <summary>
        /// Phases run one after another from the start of the video, each showing its subtitle for
        /// its duration.
        /// </summary>
        [Serializable]
        public class Phase
        {
            public LocalizedField subtitle;
            /// <summary>
            /// Duration of the timeline in the video
            /// </summary>
            public float duration;
        }
    }
}
