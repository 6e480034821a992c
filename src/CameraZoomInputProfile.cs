/*
 * Input profile for zoom mode. Initiate cancels and disables the raycaster, enables the zoom
 * action map and raises the zoom-in event. Each Tick sends the mouse position as a pan event, and
 * only while the position validates against the game camera. Suspend drops the mouse provider,
 * disables the map and raises the exit-zoom event. The exit action asks the input module for the
 * previous profile.
 */
using MiteZa.Extensions;
using TrustYourDoctor.Core.InputSystem;
using static TrustYourDoctor.Core.InputSystem.DGRaycaster;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using UnityEngine.InputSystem;
using MiteZa.GameModules;

public class CameraZoomInputProfile : InputProfile
{
    public override bool KeepCached => true;

    private MouseInputDelegate mouseInputProvider;

    private CameraEventBus cameraEventBus;
    private Camera camera;

    /// <summary>
    /// The exit handler is attached once, in the constructor, and never detached here. With
    /// KeepCached true, the same instance is reused.
    /// </summary>
    public CameraZoomInputProfile()
    {
        GetInputModule().InputActions.CameraZoom.ExitZoom.performed += OnExitZoom;
    }

    public override void Initiate()
    {
        var inputModule = GetInputModule();
        inputModule.Raycaster.CancelAndDisable();
        
        mouseInputProvider = InputUtility.DefaultMouseInput;
        cameraEventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>().CameraEventBus;
        camera = GameModulesHandler.GameModules.GetModule<CameraModule>().Camera;

        inputModule.InputActions.CameraZoom.Enable();
        
        GameModulesHandler.GameModules.GetModule<EventGameModule>().CameraEventBus.InvokeZoomIn();
    }

    public override void Tick()
    {
        var mouseInput = mouseInputProvider.Invoke();

        // we do only need the mouse position
        if (!mouseInput.Validate(camera)) 
            return;
        cameraEventBus.InvokeCameraPanning(mouseInput.MousePosition);
    }

    public override void Suspend()
    {
        mouseInputProvider = null;
        GetInputModule().InputActions.CameraZoom.Disable();
        
        GameModulesHandler.GameModules.GetModule<EventGameModule>().CameraEventBus.InvokeExitZoom();
    }

    private void OnExitZoom(InputAction.CallbackContext obj)
    {
        GetInputModule().SetToPreviousInputProfile();   
    }
}
