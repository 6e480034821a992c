/*
 * Lets gamepad selection drive a diagnosis minigame tool through its mouse handlers. Selecting,
 * deselecting and activating forward to MouseEnter, MouseExit and MouseDown, and navigation links
 * exist only to the west and east.
 */
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Runtime.DiagnosisTools;
using UnityEngine;

namespace TrustYourDoctor.Runtime.GamepadControls
{
    public class DiagnosisToolSelectable : GamepadSelectableObject
    {
        [Header("Navigation")]
        [SerializeField] private GamepadSelectableObject[] westSelectables;
        [SerializeField] private GamepadSelectableObject[] eastSelectables;
        
        [SerializeField] private DiagnosisMinigameTool minigameTool;
        
        /// <summary>
        /// North, South and any other direction return null, so navigation from this entry is
        /// horizontal only.
        /// </summary>
        public override GamepadSelectableObject[] GetSelectionTargets(SelectionDirection direction)
        {
            return direction switch
            {
                SelectionDirection.West => westSelectables,
                SelectionDirection.East => eastSelectables,
                _ => null,
            };
        }
        
        /// <summary>
        /// Selection is refused while the tool's object is inactive in the hierarchy or the tool
        /// reports it cannot interact. outStandOn is always true here, unlike the click-style
        /// selectables, which set it to false.
        /// </summary>
        public override bool TryToSelect(out bool outStandOn)
        {
            outStandOn = true;
            return minigameTool.gameObject.activeInHierarchy && minigameTool.CanInteract();
        }
        
        public override void OnSelect()
        {
            base.OnSelect();
            minigameTool.MouseEnter();
        }
        
        public override void OnDeselect()
        {
            base.OnDeselect();
            minigameTool.MouseExit();
        }
        
        /// <summary>
        /// Activation is forwarded only as a mouse-down on the tool.
        /// </summary>
        public override void OnActivate()
        {
            minigameTool.MouseDown();
        }
    }
}
