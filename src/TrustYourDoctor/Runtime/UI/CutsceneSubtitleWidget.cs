/*
 * Widget that shows a cutscene subtitle by passing the given localized field to its LocalizedText
 * component.
 */
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI
{
    public class CutsceneSubtitleWidget : Widget
    {
        [SerializeField] private LocalizedText subtitleText;

        public void SetSubtitle(LocalizedField argField)
        {
            subtitleText.SetField(argField);
        }
    }
}
