/*
 * Game state that plays a cutscene's story scenes in order while gameplay is frozen, then hands
 * control back through the end callback. Enter pauses time and game modules, starts playback on
 * the module manager, switches input to the cutscene profile and hides the cursor. Exit lifts the
 * pause and restores the cursor. Tick turns holding the skip input into a progress value for the
 * skip widget; when it fills, the skip coroutine stops playback, stops the current scene and fades
 * out. Both the natural end and the skip path finish by invoking the end callback.
 */
using System;
using System.Collections;
using MiteZa.Core;
using MiteZa.Core.GameCursor;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Cutscene;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Settings;
using TrustYourDoctor.Runtime.UI;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Playables;

namespace TrustYourDoctor.Core.GameStates
{
    public class CutsceneState : GameState
    {
        /// <summary>
        /// Seconds the skip input must be held to fill the skip bar from 0 to 1.
        /// </summary>
        private const float skipTime = 2f;
        public readonly CutsceneInfo _cutsceneInfo;
        private readonly Action OnEndAction;
        private readonly bool _canSkip;
        /// <summary>
        /// Skip progress in the 0 to 1 range, passed to the skip widget when playback starts.
        /// </summary>
        private readonly ReactiveField<float> skipValueField = new (0);
        
        private CutsceneInputProfile currentProfile;
        private StoryScene currentScene;
        private bool isSkipped;
        private bool fadeOutOnFinish;
        private Coroutine cutsceneCoroutine;

        public CutsceneState(CutsceneInfo argCutsceneInfo, Action argOnEndAction, bool canSkip = true, bool fadeOutOnFinish = true)
        {
            _cutsceneInfo = argCutsceneInfo;
            OnEndAction = argOnEndAction;
            _canSkip = canSkip;
            this.fadeOutOnFinish = fadeOutOnFinish;
        }
        
        public override void Enter()
        {
            // Time is frozen here, so Tick measures skip progress with unscaled time.
            Time.timeScale = 0;
            GameModulesHandler.GameModules.isPaused = true;
            
            // Started on the module manager because this state is not a MonoBehaviour. The handle
            // is kept so ESkip can stop this coroutine.
            cutsceneCoroutine = Singleton<GameModuleManager>.Instance.StartCoroutine(ECutscene());

            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputModule.SetInputProfile<CutsceneInputProfile>();
            // Kept so Tick can read the skip input from this profile every frame.
            currentProfile = inputModule.ActiveInputProfile as CutsceneInputProfile;
            
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().HideCursor();
            ScreenFade.GetWidget().Hide();
        }

        public override void Exit()
        {
            Time.timeScale = 1;
            GameModulesHandler.GameModules.isPaused = false;
            
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().TryShowCursor();
        }

        private IEnumerator ECutscene()
        {
            UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            if (_canSkip)
            {
                uiModule.ShowWidgetAtOnce("Skip_widget", skipValueField);
            }
            
            uiModule.ShowWidgetAtOnce("Cutscene_bg");
            
            // Scenes play strictly one after another. currentScene tracks the running scene so a
            // skip can stop it.
            foreach(var scene in _cutsceneInfo.storyScenes)
            {
                currentScene = scene;
                yield return scene.EPlayScene();
            }
            
            uiModule.HideWidgetAtOnce("Skip_widget");
            uiModule.HideWidgetAtOnce("Cutscene_bg");
            
            // This fade applies only to a natural finish; the skip path always fades out.
            if (fadeOutOnFinish)
            {
                yield return E_FadeOut();
            }
            
            OnEndAction?.Invoke();
        }

        private IEnumerator E_FadeOut()
        {
            bool fadeOut = false;
            
            // Waits on the completion callback, so the caller resumes only after the fade has
            // finished.
            ScreenFade.GetWidget().FadeOut(3, () =>
            {
                fadeOut = true;
            });
            
            yield return new WaitUntil(() => fadeOut);
        }
        
        public override void Tick()
        {
            // Once skipped, or for an unskippable cutscene, the bar stops changing.
            if(isSkipped || !_canSkip) return;
            
            // Holding skip fills the bar and releasing it drains the bar at the same rate. With
            // skipTime 2, holding for 1 s reaches 0.5, and letting go for 1 s brings it back to 0.
            int direction = currentProfile.IsSkip ? 1 : -1;
            var dt = Time.unscaledDeltaTime / skipTime;
            var prev = skipValueField.Value;
            
            prev += direction * dt;
            // Clamped so the value stays within 0 to 1 however long the input is held or released.
            skipValueField.Value = Mathf.Clamp01(prev);
            
            if(skipValueField.Value >= 1)
                Skip();
        }

        private void Skip()
        {
            Singleton<GameModuleManager>.Instance.StartCoroutine(ESkip());
        }

        private IEnumerator ESkip()
        {
            // Set first so Tick stops counting and cannot start a second skip.
            isSkipped = true;
            
            var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            uiModule.HideWidgetAtOnce("Skip_widget");
            uiModule.HideWidgetAtOnce("Cutscene_bg");
            
            // Stops normal playback so it cannot also reach its own end callback.
            Singleton<GameModuleManager>.Instance.StopCoroutine(cutsceneCoroutine);
            
            yield return currentScene.EStop();
            
            yield return E_FadeOut();
            
            OnEndAction?.Invoke();
        }
    }
}
