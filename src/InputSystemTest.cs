using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

public class InputSystemTest : MonoBehaviour
{
    private void Awake()
    {
        // Initial check
        CheckHasGamePad();

        // Subscribe to device change event
        InputSystem.onDeviceChange += OnDeviceChange;
    }

    private void OnDeviceChange(InputDevice device, InputDeviceChange change)
    {
        Debug.Log($"Device: {device.name}, Change: {change}");
        
        // Check again whenever a device leaves / enter
        CheckHasGamePad();
    }

    private void CheckHasGamePad()
    {
        // Only enabled gamepads count, so a disabled device reads as absent.
        bool hasGamepad = InputSystem.devices.Any(d => 
                d is Gamepad && d.enabled);
        
        Debug.Log($"Has Gamepad: {hasGamepad}");
    }
}
