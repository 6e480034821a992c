/*
 * Builds and manages the single screen-space overlay canvas that hosts all widgets. Initialize
 * creates the canvas in code and keeps it across scene loads. Widgets are instantiated from
 * prefabs into per-index layer objects, tracked by key, and shown or removed through coroutines
 * that play optional Show and Hide animations. Layers are ordered by index so that higher indices
 * draw on top, and raycasts on every layer are switched off while a transition runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evdevel.UI.Animator;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace MiteZa.Core.UI
{
    /// <summary>
    /// A full-canvas child for one layer index; its CanvasGroup toggles raycast blocking, and the
    /// list holds keys of widgets spawned into it.
    /// </summary>
    public class Layer
    {
        public CanvasGroup CanvasGroup;
        public RectTransform RectTransform;
        public List<string> SpawnedWidgets = new();
    }
    
    public class Viewport
    {
        public event Action<string> OnWidgetAdded;
        public event Action<string> OnWidgetRemoved;

        /// <summary>
        /// Returns the live dictionary, so a caller that removes widgets while iterating must copy
        /// the keys first.
        /// </summary>
        public Dictionary<string, Widget> Widgets => _widgets;
        
        public RectTransform ViewportRectTransform;
        public Canvas ViewportCanvas;
        public CanvasScaler CanvasScaler;
        public GraphicRaycaster GraphicRaycaster;
        /// <summary>
        /// Applied once in CreateViewport. A 1920x1080 reference with MatchWidthOrHeight 1 scales
        /// by screen height only, so a 2560x1440 screen gives a scale factor of 1440/1080, about
        /// 1.33, whatever the width.
        /// </summary>
        public readonly ViewportParameters _viewportParameters = new ViewportParameters
        {
            RenderMode = RenderMode.ScreenSpaceOverlay,
            PixelPerfect = false,
            SortOrder = 0,
            TargetDisplay = 0,
            ShaderChannels = AdditionalCanvasShaderChannels.TexCoord1 | AdditionalCanvasShaderChannels.Normal | AdditionalCanvasShaderChannels.Tangent,
            CanvasScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize,
            ReferenceResolution = new Vector2(1920f, 1080f),
            ScreenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight,
            MatchWidthOrHeight = 1f,
            ReferencePixelsPerUnit = 100f,
            IgnoreReversedGraphics = true,
            BlockingObjects = GraphicRaycaster.BlockingObjects.None,
            BlockingMask = -1
        };

        private readonly Dictionary<string, Widget> _widgets = new();
        private readonly Dictionary<int, Layer> _layers = new();

        public struct ViewportParameters
        {
            public RenderMode RenderMode;
            public bool PixelPerfect;
            public int SortOrder;
            public int TargetDisplay;
            public AdditionalCanvasShaderChannels ShaderChannels;
            public CanvasScaler.ScaleMode CanvasScaleMode;
            public Vector2 ReferenceResolution;
            public CanvasScaler.ScreenMatchMode ScreenMatchMode;
            public float MatchWidthOrHeight;
            public float ReferencePixelsPerUnit;
            public bool IgnoreReversedGraphics;
            public GraphicRaycaster.BlockingObjects BlockingObjects;
            public LayerMask BlockingMask;
        }

        public void Initialize()
        {
            CreateViewport();
        }

        private void CreateViewport()
        {
            // Placed on the UI physics layer and kept across scenes, so every widget under it
            // survives scene changes.
            var viewportObject = new GameObject("Viewport", typeof(RectTransform))
            {
                layer = LayerMask.NameToLayer("UI")
            };
            ViewportRectTransform = viewportObject.transform as RectTransform;
            Object.DontDestroyOnLoad(viewportObject);

            ViewportCanvas = viewportObject.AddComponent<Canvas>();
            ViewportCanvas.renderMode = _viewportParameters.RenderMode;
            ViewportCanvas.pixelPerfect = _viewportParameters.PixelPerfect;
            ViewportCanvas.sortingOrder = _viewportParameters.SortOrder;
            ViewportCanvas.targetDisplay = _viewportParameters.TargetDisplay;
            ViewportCanvas.additionalShaderChannels = _viewportParameters.ShaderChannels;

            CanvasScaler = viewportObject.AddComponent<CanvasScaler>();
            CanvasScaler.uiScaleMode = _viewportParameters.CanvasScaleMode;
            CanvasScaler.referenceResolution = _viewportParameters.ReferenceResolution;
            CanvasScaler.screenMatchMode = _viewportParameters.ScreenMatchMode;
            CanvasScaler.matchWidthOrHeight = _viewportParameters.MatchWidthOrHeight;
            CanvasScaler.referencePixelsPerUnit = _viewportParameters.ReferencePixelsPerUnit;

            GraphicRaycaster = viewportObject.AddComponent<GraphicRaycaster>();
            GraphicRaycaster.ignoreReversedGraphics = _viewportParameters.IgnoreReversedGraphics;
            GraphicRaycaster.blockingObjects = _viewportParameters.BlockingObjects;
            GraphicRaycaster.blockingMask = _viewportParameters.BlockingMask;
        }

        public bool TryGetWidget<T>(string argKey, out T outTWidget) where T: Widget
        {
            bool result = _widgets.TryGetValue(argKey, out var outWidget);
            outTWidget = outWidget as T;
            // Unity's bool conversion makes this false for a key whose widget object was
            // destroyed. The out value is null when the stored widget is not a T, even though the
            // method then returns true.
            return result && outWidget;
        }
        
        public void AddToViewport(WidgetInfo argWidgetInfo, object argContext)
        {
            // Only logs, leaving the existing widget and its context unchanged.
            if (_widgets.ContainsKey(argWidgetInfo.key))
            {
                Debug.Log("Widget already exists in viewport");
                return;
            }

            // Layers are created on first use, so layer indices need not be contiguous.
            if (!_layers.ContainsKey(argWidgetInfo.layer))
            {
                CreateLayer(argWidgetInfo.layer);
            }

            var layerRectTransform = _layers[argWidgetInfo.layer].RectTransform;
            var spawnedWidget = Object.Instantiate(argWidgetInfo.widgetPrefab, layerRectTransform);
            // The key is registered before the show animation runs, so HasWidget is true at once
            // while OnWidgetAdded fires only when the coroutine ends.
            _layers[argWidgetInfo.layer].SpawnedWidgets.Add(argWidgetInfo.key);
            spawnedWidget.key = argWidgetInfo.key;
            spawnedWidget.ContextObject = argContext;
            _widgets.Add(argWidgetInfo.key, spawnedWidget);
            // Coroutines need a MonoBehaviour host; the canvas scaler on the persistent viewport
            // object provides one, so transitions keep running across scene loads.
            CanvasScaler.StartCoroutine(EAddToViewport(spawnedWidget));
        }

        public void RemoveFromViewport(WidgetInfo argWidgetInfo)
        {
            if (!_widgets.ContainsKey(argWidgetInfo.key))
            {
                return;
            }
            
            Widget spawnedWidget = _widgets[argWidgetInfo.key];
            // The entry leaves both the lookup and the layer list at once, so showing the same key
            // again during the hide animation spawns a new instance while the old one is still
            // animating out.
            _widgets.Remove(argWidgetInfo.key);
            _layers[argWidgetInfo.layer].SpawnedWidgets.Remove(argWidgetInfo.key);
            CanvasScaler.StartCoroutine(ERemoveFromViewport(spawnedWidget));
        }

        private IEnumerator EAddToViewport(Widget argWidget)
        {
            // Every layer stops blocking raycasts during the transition and all are switched back
            // on afterwards, whether or not they hold widgets.
            SetLayersInteraction(false);
            if (argWidget.uiAnimator != null && argWidget.uiAnimator.HasAnimation("Show"))
            {
                argWidget.uiAnimator.Play("Show");
                // Waits only while the Show clip is current, so another animation started on the
                // same animator ends the wait early.
                yield return new WaitWhile(() => argWidget.uiAnimator.IsPlaying && argWidget.uiAnimator.CurrentAnimation.key == "Show");
            }
            SetLayersInteraction(true);
            OnWidgetAdded?.Invoke(argWidget.key);
            yield return null;
        }
        
        private IEnumerator ERemoveFromViewport(Widget argWidget)
        {
            SetLayersInteraction(false);
            if (argWidget.uiAnimator != null && argWidget.uiAnimator.HasAnimation("Hide"))
            {
                argWidget.uiAnimator.Play("Hide");
                // Unlike the show path, this waits while any clip plays; the GameObject is
                // destroyed only after OnWidgetRemoved fires.
                yield return new WaitWhile(() => argWidget.uiAnimator.IsPlaying);
            }
            SetLayersInteraction(true);
            OnWidgetRemoved?.Invoke(argWidget.key);
            Object.Destroy(argWidget.gameObject);
            yield return null;
        }

        public bool HasWidget(string argKey)
        {
            return _widgets.ContainsKey(argKey);
        }

        private void CreateLayer(int argLayerIndex)
        {
            var layerObject = new GameObject($"Layer[{argLayerIndex}]", typeof(RectTransform));
            if (layerObject.transform is not RectTransform rectTransform)
            {
                throw new Exception("Layer object created without RectTransform");
            }
            
            // Anchors 0 to 1 with zero offsets stretch the layer to fill the canvas exactly.
            rectTransform.SetParent(ViewportCanvas.transform);
            rectTransform.localScale = Vector3.one;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
            var canvasGroup = layerObject.AddComponent<CanvasGroup>();
            _layers.Add(argLayerIndex, new Layer{CanvasGroup = canvasGroup, RectTransform = rectTransform});
            UpdateLayersSiblingIndex();
        }

        private void UpdateLayersSiblingIndex()
        {
            // Layers are visited in ascending index and each asks for the sibling position equal
            // to its index, so layers 0, 1 and 2 land at positions 0, 1 and 2 and later siblings
            // render above earlier ones.
            foreach ((int layerIndex, Layer layer) in _layers.OrderBy(x => x.Key))
            {
                layer.RectTransform.SetSiblingIndex(layerIndex);
            }
        }

        private void UpdateLayersBlocking()
        {
            bool hit = false;
            foreach ((int _, Layer layer) in _layers.OrderByDescending(x => x.Key))
            {
                layer.CanvasGroup.blocksRaycasts = false;
                if (!hit && layer.SpawnedWidgets.Count > 0)
                {
                    layer.CanvasGroup.blocksRaycasts = true;
                    hit = true;
                }
            }
        }

        private void SetLayersInteraction(bool argValue)
        {
            foreach ((int _, Layer layer) in _layers)
            {
                layer.CanvasGroup.blocksRaycasts = argValue;
            }
        }

        public Vector2 WorldToViewportPosition(Vector3 argWorldPoint)
        {
            if (!Camera.main)
            {
                // Returns zero when no camera is tagged MainCamera.
                return Vector2.zero;
            }
            var screenPosition = Camera.main.WorldToViewportPoint(argWorldPoint);
            var size = ViewportRectTransform.sizeDelta;
            // Turns normalized viewport coordinates into an offset from the canvas centre: on a
            // 1920x1080 canvas, viewport point (0.75, 0.5) maps to (480, 0).
            return new Vector2(screenPosition.x * size.x - size.x * 0.5f, screenPosition.y * size.y - size.y * 0.5f);
        }

        public Vector3 ScreenToWorldPosition(Vector2 argScreenPoint)
        {
            // The Vector2 widens to a Vector3 with z 0, and ScreenToWorldPoint reads z as distance
            // from the camera.
            return Camera.main.ScreenToWorldPoint(argScreenPoint);
        }
    }
}
