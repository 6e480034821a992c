/*
 * Exposes the laudanum usable item to gamepad navigation. Four directional arrays define its
 * neighbours, selecting shows a visual marker through GamepadSelectionModule, and activating asks
 * UsablesModule to start using the item by its key. It can be selected only when the usable
 * registered under laudanumItemInfo.itemKey is a UsableItem that currently allows interaction. The
 * ISelectableWithVisual members give the selection module a visual name and the transform to place
 * it at.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameItems.UsableItems;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Core.Usables;
using UnityEngine;

namespace TrustYourDoctor.Runtime.GamepadControls
{
    public class LaudanumSelectable : GamepadSelectableObject, ISelectableWithVisual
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
        [SerializeField] private UsableItemInfo laudanumItemInfo;
        
        public string SelectorVisual => selectorVisual;
        public Transform VisualSelectionPoint => selectorPoint;

        /// <summary>
        /// Unknown directions return null rather than an empty array, so callers must handle null.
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

        public override bool TryToSelect(out bool outStandOn)
        {
            outStandOn = true;
            // Both lookups must succeed: a missing usable, or one that is not a UsableItem, falls
            // through to false.
            if (GameModulesHandler.GameModules.GetModule<UsablesModule>()
                .TryGetUsable(laudanumItemInfo.itemKey, out var usable) &&
                usable is UsableItem usableItem)
            {
                return usableItem.CanInteract();
            }

            return false;
        }
        
        public override void OnSelect()
        {
            base.OnSelect();
            GameModulesHandler.GameModules.GetModule<GamepadSelectionModule>().ShowSelection(this);
        }
        
        public override void OnDeselect()
        {
            base.OnDeselect();
            // Passes null, the counterpart of ShowSelection(this) in OnSelect.
            GameModulesHandler.GameModules.GetModule<GamepadSelectionModule>().ShowSelection(null);
        }
        
        /// <summary>
        /// Starts using the item by key without rechecking CanInteract; that check happens only in
        /// TryToSelect.
        /// </summary>
        public override void OnActivate()
        {
            GameModulesHandler.GameModules.GetModule<UsablesModule>().StartUsing(laudanumItemInfo.itemKey);
        }
    }
}
