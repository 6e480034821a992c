/*
 * Holds inspector references to the name text, formatted text and image of one tool symptom entry,
 * with no behavior of its own.
 */
using MiteZa.Core.Localization;
using TrustYourDoctor.Core.Symptoms;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI.CodexPageWidgets
{
    public class ToolSymptomsBlock : MonoBehaviour
    {
        public LocalizedText symptomNameText;
        public FormattedLocalizedText symptomText;
        public Image symptomImage;
        
    }
}
