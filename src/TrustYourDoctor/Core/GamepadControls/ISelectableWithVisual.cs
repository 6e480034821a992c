/*
 * Gives a selectable its selector visual name and the transform where selection is shown.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TrustYourDoctor.Core.GamepadControls
{
    public interface ISelectableWithVisual
    {
        string SelectorVisual { get; }
        Transform VisualSelectionPoint { get; }
    }
}
