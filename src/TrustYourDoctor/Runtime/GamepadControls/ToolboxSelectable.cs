/*
 * Gamepad entry for the toolbox. Four directional arrays give its neighbours, selecting shows a
 * visual marker through GamepadSelectionModule, and activating clicks the toolbox as a mouse
 * would. Selection is allowed only while the toolbox reports that it can interact.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Runtime.InterationSystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.GamepadControls
{
    public class ToolboxSelectable : GamepadSelectableObject, ISelectableWithVisual
    {
        [Header("Navigation")]
        [SerializeField] private GamepadSelectableObject[] northSelectables;
        [SerializeField] private GamepadSelectableObject[] westSelectables;
        [SerializeField] private GamepadSelectableObject[] southSelectables;
        [SerializeField] private GamepadSelectableObject[] eastSelectables;

        [Header("Selection")]
        [SerializeField] private string selectorVisual;
        [SerializeField] private Transform selectorPoint;

        [Space]
        [SerializeField] private ToolBox toolBox;

        public string SelectorVisual => selectorVisual;
        
        public Transform VisualSelectionPoint => selectorPoint;

        /// <summary>
        /// Any direction without a case yields null, which callers must handle.
        /// </summary>
        public override GamepadSelectableObject[] GetSelectionTargets(SelectionDirection direction)
        {
            return direction switch
            {
                SelectionDirection.North => northSelectables,
                SelectionDirection.West => westSelectables,
                SelectionDirection.South => southSelectables,
                SelectionDirection.East => eastSelectables,
                _ => null,
            };
        }

        /// <summary>
        /// toolBox must be assigned, since it is read without a null check. outStandOn is set to
        /// true, as in the other navigable entries.
        /// </summary>
        public override bool TryToSelect(out bool outStandOn)
        {
            outStandOn = true;
            return toolBox.CanInteract();
        }
        
        public override void OnSelect()
        {
            base.OnSelect();
            GameModulesHandler.GameModules.GetModule<GamepadSelectionModule>().ShowSelection(this);
        }
        
        public override void OnDeselect()
        {
            base.OnDeselect();
            // Passes null, pairing with ShowSelection(this) in OnSelect.
            GameModulesHandler.GameModules.GetModule<GamepadSelectionModule>().ShowSelection(null);
        }
        
        /// <summary>
        /// Skips base.OnActivate, as DiagnosisToolSelectable and LaudanumSelectable also do; only
        /// MedicineSelectable calls it.
        /// </summary>
        public override void OnActivate()
        {
            toolBox.MouseClick();
        }
    }
}
