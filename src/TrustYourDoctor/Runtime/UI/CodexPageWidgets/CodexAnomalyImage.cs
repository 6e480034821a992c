using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI.CodexPageWidgets
{
    /// <summary>
    /// Codex image that swaps to its anomaly sprite while an anomaly runs on the page.
    /// </summary>
    public class CodexAnomalyImage : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private Sprite normalSprite;
        [SerializeField] private Sprite anomalySprite;

        public void ShowAnomaly()
        {
            image.sprite = anomalySprite;
        }

        public void HideAnomaly()
        {
            image.sprite = normalSprite;
        }
    }
}
