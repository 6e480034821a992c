/*
 * Turns a gamepad selection into a click on the InteractionPunch of whatever item sits on an
 * optional item point. The target is refreshed each time the point's item changes.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Runtime.InterationSystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.GamepadControls
{
    public class InteractionPunchSelectable : GamepadSelectableObject
    {
        [SerializeField] private InteractionPunch interactable;
        
        [SerializeField] private GameItemPoint itemPoint;

        /// <summary>
        /// With no item point assigned, interactable keeps its inspector value and is never
        /// replaced.
        /// </summary>
        private void Awake()
        {
            if (itemPoint)
            {
                itemPoint.OnItemChanged += OnItemChanged;
            }
        }

        /// <summary>
        /// A removed item clears the target. An item without an InteractionPunch also leaves it
        /// null, because GetComponent returns null when the component is missing.
        /// </summary>
        private void OnItemChanged(GameItem argItem)
        {
            if (!argItem)
            {
                interactable = null;
                return;
            }
            
            interactable = argItem.GetComponent<InteractionPunch>();
        }

        /// <summary>
        /// Always reports success with outStandOn false and clicks only when a target exists, so
        /// selecting an empty point still succeeds.
        /// </summary>
        public override bool TryToSelect(out bool outStandOn)
        {
            outStandOn = false;
            if (interactable)
            {
                interactable.MouseClick();
            }
            
            return true;
        }
    }
}
