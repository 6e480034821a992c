/*
 * Shows the up and down scroll buttons while the magnifier is dragged near the top or bottom of
 * the screen, and turns a click into a scroll event for whichever button is showing. Awake derives
 * pixel borders from the UI canvas, OnDrag compares the mouse height against them, and Show and
 * Hide keep each button's shown flag in step with its animator. Setup needs MagnifierInputProfile
 * to be the active input profile. MagnifierMinigameManager calls SetSideEnabled to lock a side at
 * either end of its list.
 */
using System;
using MiteZa.Core.GameCursor;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using Evdevel.UI.Animator;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Runtime.MouseGameplay;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Minigames.Magnifier
{
    public class MagnifierControls : MonoBehaviour, IDragEventReceiver
    {
        [SerializeField] private Transform maskTransform;
        private readonly float BorderWidth = 80f;
        [SerializeField] private MagnifierScrollButton upButton;
        [SerializeField] private MagnifierScrollButton downButton;

        public event Action<MouseNavigationModule.Side> OnScroll;
        private float topBorder;
        private float bottomBorder;


        private void Awake()
        {
            var mod = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            var screenSize = mod.ViewportSizeDelta*mod.CanvasScaleFactor;
            // The border band is BorderWidth pixels on a 1080-high screen, scaled by the real
            // height. At 1080 it stays 80, so bottomBorder = 0.325*1080+80 = 431 and topBorder =
            // 0.675*1080-80 = 649.
            var relativeToScreenWidth = BorderWidth / 1080f * screenSize.y;
            var r = 0.325f;
            bottomBorder = (r*screenSize.y)+relativeToScreenWidth;
            
            topBorder = (1-r)*screenSize.y-relativeToScreenWidth;
            
            Debug.Log($"Screen size: {screenSize} tb : {topBorder} bb : {bottomBorder}");
        }

        public void Setup()
        {
            var inputMod = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            // Throws unless the active profile is a MagnifierInputProfile, because OnClicked
            // exists only on that type.
            if (inputMod.ActiveInputProfile is not MagnifierInputProfile mip)
                throw new NullReferenceException("Input profile is not a magnifier profile");
            mip.OnClicked += OnClickNext;
        }

        private void OnDestroy()
        {
            var inputMod = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            // Unsubscribes only if the magnifier profile is still active; once that profile is
            // suspended, its Suspend has already cleared OnClicked.
            var mip = inputMod.ActiveInputProfile as MagnifierInputProfile;
            if (mip != null)
                mip.OnClicked -= OnClickNext;
        }

        private void OnClickNext()
        {
            // Up takes precedence when both buttons are shown, so one click never raises two
            // scroll events.
            if (upButton.buttonShown)
            {
                OnScroll?.Invoke(MouseNavigationModule.Side.Up);
                return;
            }

            if (downButton.buttonShown)
            {
                OnScroll?.Invoke(MouseNavigationModule.Side.Down);
            }
        }

        public void OnBeginDrag()
        {
        }

        public void OnDrag()
        {
            // The mask is moved to this object on every drag callback, so it tracks the magnifier.
            maskTransform.position = transform.position;
            var mp = Input.mousePosition;

            // The mouse height is in screen pixels, the same space as the borders computed in
            // Awake.
            if (mp.y <= bottomBorder)
            {
                Show(downButton);
            }
            else
            {
                Hide(downButton);
            }

            if (mp.y >= topBorder)
            {
                Show(upButton);   
            }
            else
            {
                Hide(upButton);
            }
        }

        private void Show(MagnifierScrollButton button)
        {
            // A disabled button is never shown, and a button already shown is not replayed, so
            // "Show" plays once per transition.
            if (!button.buttonEnabled || button.buttonShown)
                return;
            button.buttonShown = true;
            button.animator.Play("Show");
        }
        
        private void Hide(MagnifierScrollButton button)
        {
            // Hide is skipped for a button that is not shown, so "Hide" never plays twice in a
            // row.
            if (!button.buttonShown)
                return;
            button.buttonShown = false;
            button.animator.Play("Hide");
        }

        public void SetSideEnabled(MouseNavigationModule.Side side,bool enabled)
        {
            switch (side)
            {
                case MouseNavigationModule.Side.Down:
                    downButton.buttonEnabled = enabled;
                    // Disabling a side hides its button at once. Enabling it does not show the
                    // button; it appears on the next drag past the border.
                    if(!enabled)
                        Hide(downButton);
                    break;
                case MouseNavigationModule.Side.Up:
                    upButton.buttonEnabled = enabled;
                    if(!enabled)
                        Hide(upButton);
                    break;
            }
        }

        public void OnDrop(DropTarget target)
        {
        }

        public void OnDropFailed()
        {
        }
    }
}
