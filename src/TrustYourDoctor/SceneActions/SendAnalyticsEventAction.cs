/*
 * Scene-loading step that sends one stored analytics event through the global analytics module.
 */
using Cysharp.Threading.Tasks;
using MiteZa.AnalyticsModule;
using MiteZa.GameModules;
using MiteZa.SceneManagement;

namespace TrustYourDoctor.SceneActions
{
    public class SendAnalyticsEventAction : Action
    {
        public override float Progress => _progress;

        private float _progress;
        private Event _analyticsEvent;

        public SendAnalyticsEventAction(Event argAnalyticsEvent)
        {
            _analyticsEvent = argAnalyticsEvent;
        }

        public override async UniTask Start()
        {
            // With no analytics module registered the event is skipped, yet the step still yields
            // and reports progress 1, so loading carries on.
            if (GameModulesHandler.GlobalModules.TryGetModule(out AnalyticsGameModule analyticsModule))
            {
                analyticsModule.TriggerEvent(_analyticsEvent);
            }

            await UniTask.Yield();

            _progress = 1;
        }
    }
}
