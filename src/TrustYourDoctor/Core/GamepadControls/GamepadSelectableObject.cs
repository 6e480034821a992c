/*
 * Base for objects the gamepad can select. By default it has no neighbours in any direction and
 * accepts selection with outStandOn true, so SelectionGroup makes it the current selection rather
 * than only activating it. Subclasses override these defaults and the select, deselect and
 * activate hooks.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.GamepadControls
{
    public class GamepadSelectableObject : MonoBehaviour
    {
        public virtual GamepadSelectableObject[] GetSelectionTargets(SelectionDirection direction)
        {
            return null;
        }

        public virtual bool TryToSelect(out bool outStandOn)
        {
            outStandOn = true;
            return true;
        }

        public virtual void OnSelect() {}
        public virtual void OnDeselect() {}
        public virtual void OnActivate() {}
    }
}
