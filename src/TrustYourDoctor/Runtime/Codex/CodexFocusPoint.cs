/*
 * A camera focus point that drives an illness codex view. While this point is focused the view is
 * focused, and pausing or zooming the camera temporarily unfocuses it. OnFocus subscribes the two
 * handlers to four UI and camera events and OnUnfocus removes them, so the handlers react only
 * between those two calls.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Codex
{
    public class CodexFocusPoint : CameraFocusPoint
    {
        [SerializeField] IllnessCodexView codexView;

        void Awake()
        {
        }

        public override void OnFocus()
        {
            base.OnFocus();
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            var uiEvents = eventModule.UIEventBus;
            var cameraEvents = eventModule.CameraEventBus;

            // Entering pause or zooming in hides the view; leaving pause or exiting the zoom
            // restores it.
            uiEvents.OnPauseEntered += UnfocusCodexView;
            uiEvents.OnPauseExited += FocusCodexView;
            cameraEvents.OnCameraZoomIn += UnfocusCodexView;
            cameraEvents.OnCameraExitedZoom += FocusCodexView;
            codexView.Focus();
        }

        public override void OnUnfocus()
        {
            base.OnUnfocus();
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            var uiEvents = eventModule.UIEventBus;
            var cameraEvents = eventModule.CameraEventBus;
            uiEvents.OnPauseEntered -= UnfocusCodexView;
            uiEvents.OnPauseExited -= FocusCodexView;
            cameraEvents.OnCameraZoomIn -= UnfocusCodexView;
            cameraEvents.OnCameraExitedZoom -= FocusCodexView;
            codexView.Unfocus();
        }

        void FocusCodexView()
        {
            // Acts only while the camera module still reports this instance as its current focus
            // point.
            if (GameModulesHandler.GameModules.GetModule<CameraModule>().CurrentFocusPoint == this)
            {
                codexView.Focus();
            }
        }

        void UnfocusCodexView()
        {
            if (GameModulesHandler.GameModules.GetModule<CameraModule>().CurrentFocusPoint == this)
            {
                codexView.Unfocus();
            }
        }
    }
}
