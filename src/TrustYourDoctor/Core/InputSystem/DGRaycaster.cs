/*
 * Turns pointer input into mouse events on scene objects. Each Tick, when active, it casts a ray
 * from the provided mouse input, trying 3D first and then 2D, and wraps the hit object in a
 * RayHitResult. It tracks a hovered result and a pressed result. It sends enter and exit when the
 * hover changes, down on press, click and up on release, drag while the button is held, and move
 * on every tick. RayHitResult caches the object's listener components and forwards each event to
 * them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TrustYourDoctor.Core.InputSystem
{
    public class DGRaycaster
    {
        public delegate MouseInput MouseInputDelegate();
        public delegate MouseState MouseStateDelegate(int mouseButton);

        /// <summary>
        /// Matches the engine's internal camera raycast methods so they can be called directly once
        /// bound with CreateDelegate.
        /// </summary>
        private delegate GameObject InternalRaycastSign(Camera cam, ref Ray ray, float distance, int layerMask);
        private static InternalRaycastSign Int_RaycastThreeD;
        private static InternalRaycastSign Int_RaycastTwoD;

        private bool isActive;
        private Camera raycastCamera;
        public Camera RaycastCamera => raycastCamera;

        /// <summary>
        /// Tick and the GetMouse methods call these with no null check, so the setters must run
        /// first; passing null selects the InputUtility default.
        /// </summary>
        private MouseStateDelegate MouseStateProvider;
        private MouseInputDelegate MouseInputProvider;

        public int MouseButton = 0;// LMB

        /// <summary>
        /// Layer mask used by both the 3D and the 2D cast, along with RayDist as the ray length.
        /// </summary>
        private int rayMask = Physics.DefaultRaycastLayers;

        public float RayDist = 100;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void SetupRaycaster()
        {
            Type obj = Type.GetType("UnityEngine.CameraRaycastHelper, UnityEngine.InputLegacyModule, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null");
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            var method = obj.GetMethod("RaycastTry_Injected", flags);
            Int_RaycastThreeD = (InternalRaycastSign)method.CreateDelegate(typeof(InternalRaycastSign));

            method = obj.GetMethod("RaycastTry2D_Injected", flags);
            Int_RaycastTwoD = (InternalRaycastSign)method.CreateDelegate(typeof(InternalRaycastSign));
        }
        public DGRaycaster() { }
        public void SetCamera(Camera raycastCamera)
        {
            this.raycastCamera = raycastCamera;
            if (!raycastCamera)
                CancelAndDisable();
        }
        public void SetActive(bool active)
        {
            // Activation is ignored without a camera; deactivation always goes through.
            if (active && !raycastCamera)
                return;
            isActive = active;
        }
        public void SetMouseInputProvider(MouseInputDelegate inputProvider) => MouseInputProvider = inputProvider ?? InputUtility.DefaultMouseInput;
        public void SetMouseStateProvider(MouseStateDelegate stateProvider) => MouseStateProvider = stateProvider ?? InputUtility.DefaultMouseState;
        public void Tick()
        {
            if (!isActive)
                return;
            var mousePos = MouseInputProvider();

            if (TryHitRay(mousePos, out var hitObject))
            {
                // The cast to UnityEngine.Object uses Unity's equality, so hitting the same object
                // again keeps the existing result and fires no exit or enter.
                if (hoverResult == null || (UnityEngine.Object)hoverResult?.HitObject != (UnityEngine.Object)hitObject)
                {
                    HoverResult = new RayHitResult(hitObject);
                }
            }
            else { HoverResult = null; }

            var state = MouseStateProvider(MouseButton);
            // On the press frame MouseDown and then MouseDrag both run in one Tick, because the
            // held check below also passes.
            if (state.MouseButtonDownOrUp == MouseButtonState.Down)
            {
                if (hoverResult != null)
                {
                    downedResult = hoverResult;
                    hoverResult.MouseDown();
                }
            }
            else if (downedResult != null && state.MouseButtonDownOrUp == MouseButtonState.Up)
            {
                // This compares result instances. A pointer that leaves the pressed object and
                // comes back gets a new hover result, so the release sends MouseUp without
                // MouseClick.
                if (hoverResult == downedResult)
                    downedResult.MouseClick();

                downedResult.MouseUp();
                downedResult = null;
            }
            if (state.MouseButton && downedResult != null)
            {
                downedResult.MouseDrag();
            }
            hoverResult?.MouseMove();
        }
        private bool TryHitRay(in MouseInput argMouseInput, out GameObject outHitObject)
        {
            if (!argMouseInput.Validate(RaycastCamera))
            {
                outHitObject = null;
                return false;
            }
            var ray = argMouseInput.GetRay(RaycastCamera);
            // A 3D hit wins; the 2D cast runs only when the 3D cast finds nothing.
            outHitObject = Int_RaycastThreeD(RaycastCamera, ref ray, RayDist, rayMask);
            if (!outHitObject)
                outHitObject = Int_RaycastTwoD(RaycastCamera, ref ray, RayDist, rayMask);
            return outHitObject is not null;
        }
        public void CancelRaycastResults()
        {
            HoverResult = null;
            // On cancel, the pressed object receives MouseUp but no click.
            downedResult?.MouseUp();
            downedResult = null;
        }
        public void CancelAndDisable()
        {
            CancelRaycastResults();
            SetActive(false);
        }
        public void OverrideDownedObject(GameObject argDownedObject)
        { 
            // The previous pressed result gets no MouseUp. The new instance never equals the hover
            // result, so its release sends MouseUp but never MouseClick.
            downedResult = new RayHitResult(argDownedObject);
            downedResult.Initialize();

        }
        public GameObject EnteredHoverObject => hoverResult?.HitObject;
        private RayHitResult hoverResult;
        private RayHitResult HoverResult
        {
            get => hoverResult;
            set
            {
                // MouseExit on the old result runs after the field already holds the new one.
                // Initialize must come before MouseEnter because it fills the listener arrays.
                var prev = hoverResult;
                hoverResult = value;
                prev?.MouseExit();
                if (hoverResult != null)
                {
                    hoverResult.Initialize();
                    hoverResult.MouseEnter();
                }
            }
        }
        private RayHitResult downedResult;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public MouseInput GetMousePosition() => MouseInputProvider();
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public MouseState GetMouseState(int button) => MouseStateProvider(button);
    }
    public class RayHitResult
    {
        public readonly GameObject HitObject;
        private IDartsRaycastMouseEnterListener[] _enterListener;
        private IDartsRaycastMouseExitListener[] _exitListener;
        private IDartsRaycastMouseDownListener[] _mouseDownListener;
        private IDartsRaycastMouseUpListener[] _mouseUpListener;
        private IDartsRaycastClickListener[] _clickListener;
        private IDartsRaycastMouseDragListener[] _dragListener;
        private IDartsRaycastMouseMoveListener[] _moveListener;
        public RayHitResult(GameObject argHitObject)
        {
            HitObject = argHitObject;
        }
        /// <summary>
        /// The listener arrays stay null until this runs, so every event method needs it first;
        /// both places that create results call it.
        /// </summary>
        public void Initialize()
        {
            _enterListener = HitObject.GetComponents<IDartsRaycastMouseEnterListener>();
            _exitListener = HitObject.GetComponents<IDartsRaycastMouseExitListener>();
            _mouseDownListener = HitObject.GetComponents<IDartsRaycastMouseDownListener>();
            _mouseUpListener = HitObject.GetComponents<IDartsRaycastMouseUpListener>();
            _clickListener = HitObject.GetComponents<IDartsRaycastClickListener>();
            _dragListener = HitObject.GetComponents<IDartsRaycastMouseDragListener>();
            _moveListener = HitObject.GetComponents<IDartsRaycastMouseMoveListener>();
        }
        public void MouseEnter()
        {
            // Listeners are called in the order GetComponents returns them.
            foreach (var item in _enterListener)
            {
                item?.MouseEnter();
            }
        }
        public void MouseExit()
        {
            foreach (var item in _exitListener)
            {
                item?.MouseExit();
            }
        }
        public void MouseDown()
        {
            foreach (var item in _mouseDownListener)
            {
                item?.MouseDown();
            }
        }
        public void MouseUp()
        {
            foreach (var item in _mouseUpListener)
            {
                item?.MouseUp();
            }
        }
        public void MouseClick()
        {
            foreach (var item in _clickListener)
            {
                item?.MouseClick();
            }
        }
        public void MouseDrag()
        {
            foreach (var item in _dragListener)
            {
                item?.MouseDrag();
            }
        }
        public void MouseMove()
        {
            foreach (var item in _moveListener)
            {
                item?.MouseMove();
            }
        }
    }
}
