/*
 * Codex slot pairing a symptom image with a text label. The codex widget fills the image and the
 * text separately through the two setters.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class FishmanImageSymptomBlock : MonoBehaviour
    {
        [SerializeField] private TMP_Text dosesText;
        [SerializeField] private Image symptomImage;

        public void SetImage(Sprite argImage)
        {
            symptomImage.sprite = argImage;
        }

        public void SetText(string argText)
        {
            dosesText.text = argText;
        }
    }
}
