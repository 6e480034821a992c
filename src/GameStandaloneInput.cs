using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Lets pointer move and drag work while the cursor is locked by unlocking it only for the base
/// processing.
/// </summary>
public class GameStandaloneInput : StandaloneInputModule
{
    protected override void ProcessMove(PointerEventData pointerEvent)
    {
        // Disable cursor lock processing
        CursorLockMode previousState = Cursor.lockState;
        Cursor.lockState = CursorLockMode.None;

        // Process the event as usual
        base.ProcessMove(pointerEvent);

        // Restore cursor lock state
        Cursor.lockState = previousState;
    }

    protected override void ProcessDrag(PointerEventData pointerEvent)
    {
        // Disable cursor lock processing
        CursorLockMode previousState = Cursor.lockState;
        Cursor.lockState = CursorLockMode.None;

        // Process the event as usual
        base.ProcessDrag(pointerEvent);

        // Restore cursor lock state
        Cursor.lockState = previousState;
    }
}
