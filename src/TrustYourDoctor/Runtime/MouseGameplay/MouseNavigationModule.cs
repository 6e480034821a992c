/*
 * Turns the mouse position near the screen edges into camera navigation. Each Tick collects the
 * edges the cursor is within borderWidth of and keeps the one with the lowest enum value. It
 * hovers that side only when the current focus point has a focusable neighbour in that direction,
 * and hovers None otherwise. Hover changes go out once through OnSideHovered, which the widget
 * shown at Start listens to. A left click while a side is hovered sends that side's unit direction
 * on the camera event bus. Start must run before Tick, because it creates the list and loads the
 * parameters.
 */
using System;
using System.Collections.Generic;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.MouseGameplay
{
    public class MouseNavigationModule : GameModule
    {
        /// <summary>
        /// Enum order sets the priority at corners: Left, then Right, then Down, then Up.
        /// </summary>
        public enum Side
        {
            None,
            Left,
            Right,
            Down,
            Up,
        }
        
        public event Action<Side> OnSideHovered;
        private Side lastSelectedSide = Side.None;

        private MouseGameplayParameters _mouseGameplayParameters;
        private CameraModule _cameraModule;
        private List<Side> sides;

        public override void Start()
        {
            // Reused every tick and cleared after each one.
            sides = new List<Side>(4);
            
            // Loaded from a Resources asset with this name. Tick reads it without a null check.
            _mouseGameplayParameters = Resources.Load<MouseGameplayParameters>("MouseNavigationParameters");
            
            _cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            GameModulesHandler.GlobalModules.GetModule<UIModule>()
                .ShowWidgetAtOnce("MouseNavigationWidget", this);
        }

        public override void End()
        {
            // Raising None at the end lets the widget hide any indicator that is still shown.
            OnSideHovered?.Invoke(Side.None);
        }

        public override void Tick()
        {
            // The four checks are independent, so a corner adds two sides. For example,
            // bottom-left adds Left and Down.
            if (Input.mousePosition.x < _mouseGameplayParameters.borderWidth)
            {
                sides.Add(Side.Left);
            }
            if (Input.mousePosition.x > Screen.width - _mouseGameplayParameters.borderWidth)
            {
                sides.Add(Side.Right);
            }
            if (Input.mousePosition.y < _mouseGameplayParameters.borderWidth)
            {
                sides.Add(Side.Down);
            }
            if (Input.mousePosition.y > Screen.height - _mouseGameplayParameters.borderWidth)
            {
                sides.Add(Side.Up);
            }

            if (sides.Count > 0)
            {
                TrySetSide();
            }
            else
            {
                SetSide(Side.None);
            }
            
            sides.Clear();

            // The click uses the side set this tick, so clicking away from the borders does
            // nothing.
            if (Input.GetMouseButtonDown(0))
            {
                if (lastSelectedSide != Side.None)
                {
                    ClickSide(lastSelectedSide);
                }
            }
        }

        private void TrySetSide()
        {
            // Keeps the smallest value. At bottom-left, Left (1) beats Down (3), and only Left is
            // then checked: Down is not tried even if it could focus.
            var minSide = int.MaxValue;
            foreach (var side in sides)
            {
                if ((int)side < minSide)
                {
                    minSide = (int)side;
                }
            }

            var s = (Side)minSide;
            
            // With no camera module the method returns without SetSide, so the previous hover
            // stays in place.
            if (_cameraModule is null) return;
            if (_cameraModule.CurrentFocusPoint.downFocusPoint
                && _cameraModule.CurrentFocusPoint.downFocusPoint.CanFocus
                && s == Side.Down)
            {
                SetSide(s);
            }
            else if (_cameraModule.CurrentFocusPoint.upFocusPoint
                     && _cameraModule.CurrentFocusPoint.upFocusPoint.CanFocus
                     && s == Side.Up)
            {
                SetSide(s);
            }
            else if (_cameraModule.CurrentFocusPoint.leftFocusPoint
                     && _cameraModule.CurrentFocusPoint.leftFocusPoint.CanFocus
                     && s == Side.Left)
            {
                SetSide(s);
            }
            else if (_cameraModule.CurrentFocusPoint.rightFocusPoint
                     && _cameraModule.CurrentFocusPoint.rightFocusPoint.CanFocus
                     && s == Side.Right)
            {
                SetSide(s);
            }
            else
            {
                SetSide(Side.None);
            }
        }

        private void SetSide(Side argSide)
        {
            // Raises the event only on a change, so listeners see each transition once.
            if (lastSelectedSide == argSide) return;
            lastSelectedSide = argSide;
            OnSideHovered?.Invoke(argSide);
        }

        private void ClickSide(Side argSide)
        {
            if (argSide == Side.None)
            {
                Debug.LogError("Clicked side is None");
                return;
            }
            
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            // Switches on lastSelectedSide, which equals argSide at the only call. Left and right
            // map to x = -1 and 1, down and up to y = -1 and 1.
            switch (lastSelectedSide)
            {
                case Side.Down:
                    eventModule.CameraEventBus.InvokeDirectionSet(new Vector2Int(0, -1));
                    break;
                case Side.Up:
                    eventModule.CameraEventBus.InvokeDirectionSet(new Vector2Int(0, 1));
                    break;
                case Side.Left:
                    eventModule.CameraEventBus.InvokeDirectionSet(new Vector2Int(-1, 0));
                    break;
                case Side.Right:
                    eventModule.CameraEventBus.InvokeDirectionSet(new Vector2Int(1, 0));
                    break;
            }
        }
    }
}
