/*
 * Tween contract: updated with a time, its animator and tween node, plus a settable binding key.
 */
namespace Evdevel.UI.Animator
{
	public interface ITween
	{
		public string BindingKey { get; set; }
		public void UpdateTween(float time, UIAnimator animator, TweenNode tweenNode);
	}
}
