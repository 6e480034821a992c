/*
 * Game module that owns the UI viewport and is the entry point for showing and hiding widgets by
 * key. ShowWidget and HideWidget only enqueue a request. Tick applies at most one request per
 * call, resolving the key through a UI database loaded in Start, while the AtOnce variants apply
 * the same change immediately. Its widget events are forwarded straight to the viewport, which
 * raises them once show or hide animations finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Common.Miscellaneous;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.UI;

namespace MiteZa.Core.UI
{
    /// <summary>
    /// An immutable queued request to show (In, with a context) or hide (Out) a widget by key.
    /// </summary>
    public readonly struct NavigationInfo
    {
        public readonly string WidgetKey;
        public readonly object Context;
        public readonly WidgetTransition Transition;

        public enum WidgetTransition
        {
            In,
            Out
        }

        public NavigationInfo(string argWidgetKey, object argContext, WidgetTransition argTransition)
        {
            WidgetKey = argWidgetKey;
            Context = argContext;
            Transition = argTransition;
        }
    }

    public class UIModule: GameModule
    {
        /// <summary>
        /// Handlers attach to the viewport's event directly, so they fire when its show coroutine
        /// ends, not when a request is queued.
        /// </summary>
        public event Action<string> OnWidgetShown
        {
            add => _viewport.OnWidgetAdded += value;
            remove => _viewport.OnWidgetAdded -= value;
        }

        public event Action<string> OnWidgetRemoved
        {
            add => _viewport.OnWidgetRemoved += value;
            remove => _viewport.OnWidgetRemoved -= value;
        }

        public UIDatabase uiDatabase;
        private readonly Viewport _viewport = new();

        public MibeFen.com.MiteZa.Common.Miscellaneous.ICommand widgetCommand = new UIWidgetCommand();

        private readonly Queue<NavigationInfo> _navigationQueue = new();

        public Canvas Canvas => _viewport.ViewportCanvas;
        public CanvasScaler CanvasScaler => _viewport.CanvasScaler;
        public Vector2 ViewportSizeDelta => _viewport.ViewportRectTransform.sizeDelta;
        public float CanvasScaleFactor => Canvas.scaleFactor;

        public override void Start()
        {
            // Replaces any database assigned in the field. Start must run before a queued request
            // is processed or an AtOnce method is called, since those use the database and the
            // viewport canvas.
            uiDatabase = Resources.Load<UIDatabase>("GameUIDatabase");
            _viewport.Initialize();
        }

        public void ShowWidget(string argKey, object argContext = null)
        {
            // Requests run in order, one per Tick, so three calls in one frame take three ticks to
            // all start.
            var navigationInfo = new NavigationInfo(argKey, argContext, NavigationInfo.WidgetTransition.In);
            _navigationQueue.Enqueue(navigationInfo);
        }

        public void HideWidget(string argKey)
        {
            var navigationInfo = new NavigationInfo(argKey, null, NavigationInfo.WidgetTransition.Out);
            _navigationQueue.Enqueue(navigationInfo);
        }

        public void ShowTooltip(string argKey, ShowTooltipSide argShowSide, object argContext = null)
        {
            
        }

        public void HideTooltip(string argKey)
        {
            
        }

        public void ShowWidgetAtOnce(string argKey, object argContext = null)
        {
            // GetWidgetInfo throws for an unknown key before the viewport is touched.
            var widgetInfo = uiDatabase.GetWidgetInfo(argKey);
            if (!_viewport.TryGetWidget(argKey, out Widget widget))
            {
                _viewport.AddToViewport(widgetInfo, argContext);
            }
            else
            {
                // An already present widget is not spawned again; only its context is replaced,
                // which runs the widget's OnContextSet.
                widget.ContextObject = argContext;
            }
        }

        public void HideWidgetAtOnce(string argKey)
        {
            var widgetInfo = uiDatabase.GetWidgetInfo(argKey);
            // Does nothing if the widget is absent; otherwise the key is dropped at once and the
            // object is destroyed after its hide animation.
            _viewport.RemoveFromViewport(widgetInfo);
        }

        public bool HasWidget(string argKey)
        {
            return _viewport.HasWidget(argKey);
        }

        public bool GetWidget<T>(string argKey, out T widget) where T: Widget
        {
            return _viewport.TryGetWidget<T>(argKey, out widget);
        }

        public void HideAllUI()
        {
            // Keys are copied first because each hide removes from the dictionary being
            // enumerated.
            foreach (var widgetKey in _viewport.Widgets.Select(x => x.Key).ToList())
            {
                HideWidgetAtOnce(widgetKey);
            }
        }

        public Vector2 WorldToViewportPosition(Vector3 argWorldPoint)
        {
            return _viewport.WorldToViewportPosition(argWorldPoint);
        }

        public Vector3 ScreenToWorldPosition(Vector2 argScreenPoint)
        {
            return _viewport.ScreenToWorldPosition(argScreenPoint);;
        }

        public override void Tick()
        {
            if (_navigationQueue.Count <= 0)
            {
                return;
            }

            var navigationInfo = _navigationQueue.Dequeue();
            var widgetInfo = uiDatabase.GetWidgetInfo(navigationInfo.WidgetKey);
            switch (navigationInfo.Transition)
            {
                case NavigationInfo.WidgetTransition.In:
                    if (!_viewport.TryGetWidget(navigationInfo.WidgetKey, out Widget widget))
                    {
                        _viewport.AddToViewport(widgetInfo, navigationInfo.Context);
                    }
                    else
                    {
                        widget.ContextObject = navigationInfo.Context;
                    }
                    break;
                case NavigationInfo.WidgetTransition.Out:
                    _viewport.RemoveFromViewport(widgetInfo);
                    break;
                // Reached only for a transition value outside the two enum members.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
