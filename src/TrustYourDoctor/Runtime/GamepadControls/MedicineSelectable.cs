/*
 * Gamepad entry for a medicine focus point. Four directional arrays give its neighbours, selecting
 * shows a visual marker through GamepadSelectionModule, and activating clicks the medicine as a
 * mouse would. Selection succeeds only while the medicine exists and its CanFocus is true. The
 * medicine field is protected so that subclasses such as LateMedicineSelectable can replace it at
 * run time.
 */
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GamepadControls;
using UnityEngine;

namespace TrustYourDoctor.Runtime.GamepadControls
{
    public class MedicineSelectable : GamepadSelectableObject, ISelectableWithVisual
    {
        [Header("Navigation")]
        [SerializeField] private GamepadSelectableObject[] northSelectables;
        [SerializeField] private GamepadSelectableObject[] westSelectables;
        [SerializeField] private GamepadSelectableObject[] southSelectables;
        [SerializeField] private GamepadSelectableObject[] eastSelectables;
        
        [Space]
        [SerializeField] protected MedicineFocusPoint medicine;
        
        [Header("Selection")]
        [SerializeField] private string selectorVisual;
        [SerializeField] private Transform selectorPoint;
        
        public Transform VisualSelectionPoint => selectorPoint;
        public string SelectorVisual => selectorVisual;
        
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
        /// Calls base.OnActivate before clicking. medicine is not null-checked here, so activation
        /// depends on an earlier successful TryToSelect.
        /// </summary>
        public override void OnActivate()
        {
            base.OnActivate();
            medicine.MouseClick();
        }

        /// <summary>
        /// Unity's bool conversion rejects both null references and destroyed objects before
        /// CanFocus is read.
        /// </summary>
        public override bool TryToSelect(out bool outStandOn)
        {
            outStandOn = true;
            return medicine && medicine.CanFocus;
        }
        
        public override void OnSelect()
        {
            base.OnSelect();
            GameModulesHandler.GameModules.GetModule<GamepadSelectionModule>().ShowSelection(this);
        }
        
        public override void OnDeselect()
        {
            base.OnDeselect();
            GameModulesHandler.GameModules.GetModule<GamepadSelectionModule>().ShowSelection(null);
        }
    }
}
