/*
 * Relays camera events between publishers and subscribers: focus points clicked or changed, a set
 * direction, panning deltas, and zoom entry and exit. Each Invoke method raises its event through
 * a null-conditional call, so raising with no subscribers does nothing.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Runtime.EventsBus
{
    public class CameraEventBus
    {
        public event Action<CameraFocusPoint> FocusPointClicked;
        public event Action<CameraFocusPoint> OnFocusPointChanged;
        public event Action<Vector2Int> OnDirectionSet;
        public event Action<Vector2> OnMoveCameraPanning;
        public event Action OnCameraZoomIn;
        public event Action OnCameraExitedZoom;

        public void InvokeFocusPointClicked(CameraFocusPoint argFocusPoint) => FocusPointClicked?.Invoke(argFocusPoint);
        public void InvokeFocusPointChanged(CameraFocusPoint argFocusPoint) => OnFocusPointChanged?.Invoke(argFocusPoint);
        /// <summary>
        /// Takes the direction by readonly reference; subscribers receive it by value.
        /// </summary>
        public void InvokeDirectionSet(in Vector2Int direction) => OnDirectionSet?.Invoke(direction);
        public void InvokeCameraPanning(Vector2 panning) => OnMoveCameraPanning?.Invoke(panning);
        public void InvokeZoomIn() => OnCameraZoomIn?.Invoke();
        public void InvokeExitZoom() => OnCameraExitedZoom?.Invoke();
    }
}
