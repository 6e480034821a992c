/*
 * Ignores progress and binding. Every update publishes the configured page through the codex book
 * event bus, so it fires on each call rather than once.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace Evdevel.UI.Animator
{
    public class RefreshCodexPageTween : ITween
    {
        [SerializeField] private int page;

        public string BindingKey { get; set; }

        public void UpdateTween(float time, UIAnimator animator, TweenNode tweenNode)
        {
            GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.InvokePageUpdated(page);
        }
    }
}
