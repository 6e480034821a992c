/*
 * Keeps a text label matched to the endless mode's score. It subscribes on Start and writes the
 * current score at once, then unsubscribes on destroy if the module still exists.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.Modes;
using TMPro;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI
{
    public class ScoreWidget : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI scoreText;
        private void Start()
        {
            EndlessBaseModule endlessModule = GameModulesHandler.GameModules.GetModule<EndlessBaseModule>();
            endlessModule.OnScoreChanged += UpdateScoreText;
            UpdateScoreText(endlessModule.Score);
        }
        private void OnDestroy()
        {
            // TryGetModule avoids an error when the module is already gone at destroy time.
            if (GameModulesHandler.GameModules.TryGetModule<EndlessBaseModule>(out EndlessBaseModule endlessModule))
            endlessModule.OnScoreChanged -= UpdateScoreText;
        }
        private void UpdateScoreText(float argScore)
        {
            scoreText.text = argScore.ToString();
        }
    }
}
