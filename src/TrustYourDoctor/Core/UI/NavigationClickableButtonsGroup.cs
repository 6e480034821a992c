/*
 * Turns directional navigation into button presses. A move in a direction submits the button
 * assigned to that direction. Only when that button is missing, inactive or not interactable does
 * the usual Selectable navigation move focus.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TrustYourDoctor.Core.UI
{
    public class NavigationClickableButtonsGroup : Selectable
    {
        [SerializeField] private Button upBotton;
        [SerializeField] private Button downButton;
        [SerializeField] private Button leftButton;
        [SerializeField] private Button rightButton;

        public override void OnMove(AxisEventData eventData)
        {
            var button = eventData.moveDir switch
            {
                MoveDirection.Right => rightButton,
                MoveDirection.Left => leftButton,
                MoveDirection.Up => upBotton,
                MoveDirection.Down => downButton,
                _ => null,
            };

            // Unity's implicit bool check also treats a destroyed button as missing.
            if (button &&  button.IsActive() && button.IsInteractable())
                button.OnSubmit(eventData);
            else
                base.OnMove(eventData);
        }
    }
}
