/*
 * Codex page that turns its anomaly images on or off when an anomaly begins or ends and requests a
 * page update after each change. Focus changes are passed on to its humors circle after the base
 * handling runs.
 */
using TrustYourDoctor.Core.Illnesses;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI.CodexPageWidgets
{
    public class HumorsPage : CodexPageWidget, IAnomalyPage
    {
        [SerializeField] private HumorsCircle _humorsCircle;
        
        [SerializeField] private CodexAnomalyImage[] anomalyImages;

        public void BeginAnomaly()
        {
            foreach (var anomalyImage in anomalyImages)
                anomalyImage.ShowAnomaly();
            // Requests a new page announcement so the changed images are picked up.
            OnUpdate();
        }

        public void EndAnomaly()
        {
            foreach (var anomalyImage in anomalyImages)
                anomalyImage.HideAnomaly();
            OnUpdate();
        }

        protected override void OnFocus()
        {
            base.OnFocus();
            _humorsCircle.Focus();
        }

        protected override void OnUnfocus()
        {
            base.OnUnfocus();
            _humorsCircle.UnFocus();
        }
    }
    
}
