/*
 * Shows an animated indicator for the edge that the navigation module reports as hovered. The
 * context must be that module; the widget subscribes to OnSideHovered and unsubscribes on destroy.
 * On each report it plays Hide on every active indicator not already hiding and deactivates each
 * one when its animation ends. It then plays Show on the indicator for the new side, unless that
 * side is None.
 */
using System;
using System.Linq;
using MiteZa.Core.UI;
using FMODUnity;
using UnityEngine;

namespace TrustYourDoctor.Runtime.MouseGameplay
{
    public class MouseNavigationWidget : Widget
    {
        [Serializable]
        private struct SideHoverIndicator
        {
            [SerializeField] public MouseNavigationModule.Side side;
            [SerializeField] public Evdevel.UI.Animator.UIAnimator animator;
        }
        
        [SerializeField] private SideHoverIndicator[] sideHoverIndicators = Array.Empty<SideHoverIndicator>();
        
        private MouseNavigationModule _mouseNavigationModule;

        protected override void OnContextSet()
        {
            var context = ContextObject as MouseNavigationModule;
            if (context is null) throw new Exception(""); 
            _mouseNavigationModule = context;

            Initialize();
        }

        private void Initialize()
        {
            _mouseNavigationModule.OnSideHovered += OnSideHovered;
        }

        private void OnDestroy()
        {
            _mouseNavigationModule.OnSideHovered -= OnSideHovered;
        }

        private void OnSideHovered(MouseNavigationModule.Side argSide)
        {
            // Unity's destroyed-object check skips events that arrive after this widget is
            // destroyed.
            if (!this) return;
            
            foreach (var sideHoverIndicator in 
                     sideHoverIndicators.Where(x => x.animator.gameObject.activeInHierarchy && x.animator.CurrentAnimation.key != "Hide"))
            {
                sideHoverIndicator.animator.Play("Hide");
                sideHoverIndicator.animator.onAnimationEnd += 
                    () =>
                    {
                        // The handler clears itself after one use. Show also clears it, so an
                        // indicator shown again mid-hide is not deactivated.
                        sideHoverIndicator.animator.onAnimationEnd = null;
                        sideHoverIndicator.animator.gameObject.SetActive(false);
                    };
            }
            
            if (argSide == MouseNavigationModule.Side.None) return;

            // First throws when no indicator is set up for the side.
            var side = sideHoverIndicators.First(x => x.side == argSide);
            side.animator.gameObject.SetActive(true);
            side.animator.onAnimationEnd = null;
            side.animator.Play("Show");
        }
    }
}
