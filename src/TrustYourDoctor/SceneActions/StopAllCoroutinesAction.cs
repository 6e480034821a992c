/*
 * Scene-loading step that stops every coroutine on the GameModuleManager singleton and kills all
 * DOTween tweens, finishing at once without yielding a frame.
 */
using Cysharp.Threading.Tasks;
using MiteZa.Core;
using MiteZa.GameModules;
using MiteZa.SceneManagement;
using DG.Tweening;

namespace TrustYourDoctor.SceneActions
{
	public class StopAllCoroutinesAction : Action
	{
		public override float Progress => _progress;

		private float _progress;
        
		public override async UniTask Start()
		{
			Singleton<GameModuleManager>.Instance.StopAllCoroutines();
			DOTween.KillAll();

			_progress = 1;
		}
	}
}
