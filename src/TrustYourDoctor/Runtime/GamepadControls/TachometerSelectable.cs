/*
 * Clicks the InteractionPunch on whichever item last changed on either of two item points, one for
 * a working and one for a broken tachometer. Both points feed the same handler, so the most recent
 * change wins.
 */
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Runtime.InterationSystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.GamepadControls
{
    public class TachometerSelectable : GamepadSelectableObject
    {
        [SerializeField] private GameItemPoint tachometer;
        [SerializeField] private GameItemPoint brokenTachometer;
        private InteractionPunch interactable;

        private void Awake()
        {
            if (tachometer)
            {
                tachometer.OnItemChanged += OnItemChanged;
            }
            
            if (brokenTachometer)
            {
                brokenTachometer.OnItemChanged += OnItemChanged;
            }
        }

        /// <summary>
        /// Logs every change. A removal at either point clears the target, even if the other point
        /// still holds an item.
        /// </summary>
        private void OnItemChanged(GameItem argItem)
        {
            Debug.Log($"Item {argItem}");
            if (!argItem)
            {
                interactable = null;
                return;
            }
            
            interactable = argItem.GetComponent<InteractionPunch>();
        }

        /// <summary>
        /// Like InteractionPunchSelectable, always succeeds with outStandOn false and clicks only
        /// when a target is set.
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
