/*
 * Shows or hides a body part highlight by switching the GameObject this component sits on active
 * or inactive.
 */
using UnityEngine;

namespace TrustYourDoctor.Character
{
    public class BodyPartHighlighter : MonoBehaviour
    {
        public void ShowHighlight()
        {
            gameObject.SetActive(true);
        }

        public void HideHiglight()
        {
            gameObject.SetActive(false);
        }
    }
}
