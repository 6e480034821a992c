/*
 * Scene-loading step that shows the epilepsy warning widget and waits for its show animation. It
 * keeps the warning up for five seconds, then hides it and waits for the hide animation to end.
 */
using Cysharp.Threading.Tasks;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.SceneManagement;

namespace TrustYourDoctor.SceneActions
{
	public class SplashScreens : Action
	{
		public override float Progress => _progress;
		private float _progress;
        
		public override async UniTask Start()
		{
			Widget epilepsyWarning;

			_progress = 0;
			UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();

			uiModule.ShowWidgetAtOnce("EpilepsyWarning");

			uiModule.GetWidget("EpilepsyWarning", out epilepsyWarning);
			await UniTask.WaitWhile(() => epilepsyWarning.uiAnimator.IsPlaying);

			// Progress is reported on a 0 to 100 scale here: 50 after the show animation, 100
			// after the hide.
			_progress = 50;

			await UniTask.WaitForSeconds(5f);

			uiModule.HideWidget("EpilepsyWarning");
			await UniTask.WaitWhile(() => epilepsyWarning.uiAnimator.IsPlaying);

			_progress = 100;
		}
	}
}
