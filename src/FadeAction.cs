/*
 * Fades the screen in or out through the ScreenFade widget as an awaitable action. progress stays
 * 0 until the fader's completion callback sets it to 1, and Start awaits that.
 */
using Cysharp.Threading.Tasks;
using MiteZa.SceneManagement;
using TrustYourDoctor.Runtime.UI;

public class FadeAction : Action{
          private float progress;
          private readonly float fadeDuration;
          private readonly bool fadeIn;

          public override float Progress => progress;

          public FadeAction(float fadeDuration = 1, bool fadeIn = true){
                    this.fadeDuration = fadeDuration;
                    this.fadeIn = fadeIn;
          }

          public override async UniTask Start(){
                    ScreenFade fader = ScreenFade.GetWidget();

                    if (fadeIn){
                              fader.FadeIn(fadeDuration, () => progress = 1);
                    }else{
                              fader.FadeOut(fadeDuration, () => progress = 1);
                    }

                    // Polls each frame. progress is never reset, so a second Start on the same
                    // instance returns without waiting for its fade.
                    await UniTask.WaitWhile(() => Progress < 1);
          }
}
