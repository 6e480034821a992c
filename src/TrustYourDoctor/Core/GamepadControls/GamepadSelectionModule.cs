/*
 * Game module that shows one selection visual at the selected object's selection point. Visuals
 * are prefabs loaded from Resources by the object's SelectorVisual key, instantiated once per key
 * and then reused. Switching selection first hides the current visual; the new one is moved and
 * shown only from that hide's callback.
 */
using MiteZa.GameModules;
using System.Collections.Generic;
using UnityEngine;

namespace TrustYourDoctor.Core.GamepadControls
{
    public class GamepadSelectionModule : GameModule
    {
        private Dictionary<string, SelectionVisual> selectionVisuals;
        private SelectionVisual activeSelectionVisual;

        public override void Start()
        {
            selectionVisuals = new Dictionary<string, SelectionVisual>();
        }

        public void ShowSelection(ISelectableWithVisual selected)
        {
            SelectionVisual newVisual = null;
            // A null selection, a blank key or a failed lookup all just hide the current visual,
            // clearing the reference once the hide finishes.
            if (selected == null || string.IsNullOrWhiteSpace(selected.SelectorVisual) || !(newVisual = GetVisual(selected.SelectorVisual)))
            {
                if (activeSelectionVisual)
                {
                    activeSelectionVisual.SetVisualActive(false, () => activeSelectionVisual = null);
                }
                
                return;
            }

            // Reparents the visual to the target point and resets its local transform so it sits
            // exactly on that point.
            void ActivateNewVisual()
            {
                newVisual.transform.SetParent(selected.VisualSelectionPoint);
                newVisual.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
                newVisual.transform.localScale = Vector3.one;

                activeSelectionVisual = newVisual;
                activeSelectionVisual.SetVisualActive(true);
            }

            // The new visual appears only after the old one finishes hiding. When the same visual
            // is reused, it hides and then reappears at the new point.
            if (activeSelectionVisual)
            {
                activeSelectionVisual.SetVisualActive(false, ActivateNewVisual);
            }
            else ActivateNewVisual();
        }

        private SelectionVisual GetVisual(string key)
        {
        
            // Unity's object truthiness check also rejects cached visuals whose object has been
            // destroyed, so those are re-created.
            if (selectionVisuals.TryGetValue(key, out var result) && result)
            {
                return result;
            }

            // Instantiates from Resources under Selection/ plus the key and caches the component,
            // replacing any destroyed entry.
            result = Object.Instantiate(Resources.Load<GameObject>("Selection/" + key)).GetComponent<SelectionVisual>();
            selectionVisuals[key] = result;
        
            return result;
        }
    }
}
