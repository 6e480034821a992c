/*
 * Geometry helpers for placing UI elements relative to on-screen targets. In
 * GetFittingPointerArrangement, a Renderer or RectTransform target is first reduced to a center
 * and size in screen-space pixels. Up to four arrow placements around the target are then tried in
 * order: each rotates an arrow-shaped box about the target, and the first whose axis-aligned
 * bounds fit inside the viewport is applied. The rotation, bounding-box and rect-containment
 * helpers below serve that search.
 */
using System;
using System.Collections;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using UnityEngine;

namespace MiteZa.Extensions
{
    
    public static class RectTransformExtensions
    {
        /// <summary>
        /// Transforms bounds from world scene to UI space
        /// </summary>
        /// <param name="bounds">World space bounds</param>
        /// <param name="center">Center in UI space</param>
        /// <param name="size">Size in pixels</param>
        public static void WorldBoundsToUi(this in Bounds bounds, out Vector2 center, out Vector2 size)
        {
            var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();

            // The center and both bounds corners are projected separately and shifted by the same
            // half-viewport offset, so the offset cancels out of the size.
            Vector2 offset = uiModule.ViewportSizeDelta * 0.5f;
            var center3d = bounds.center;
            var min = center3d - bounds.extents;
            var max = center3d + bounds.extents;
            
            center = uiModule.WorldToViewportPosition(center3d) + offset;
            var a = uiModule.WorldToViewportPosition(min) + offset;
            var b = uiModule.WorldToViewportPosition(max) + offset;
            
            // The full projected min-to-max span is used, so size is the full size.
            size = b - a;
        }
        
        
        public static bool GetFittingPointerArrangement(this RectTransform arrowRt, Renderer targetSprite, Vector2 viewportSize
            , Vector2 arrowOffset, float radiusFraction, float arrowAngle)
        {
            WorldBoundsToUi(targetSprite.bounds, out var center, out var size);
            return arrowRt.GetFittingPointerArrangement(center, size, viewportSize, arrowOffset, radiusFraction, arrowAngle);
        }
        public static bool GetFittingPointerArrangement(this RectTransform arrowRt, RectTransform targetRt, Vector2 viewportSize
            , float canvasScale, Vector2 arrowOffset, float radiusFraction, float arrowAngle)
        {
            var center = targetRt.GetAbsoluteCenter(canvasScale);
            // The size is the rect's own size, with neither lossyScale nor canvasScale applied.
            var size = targetRt.rect.size;
            
            return arrowRt.GetFittingPointerArrangement(center, size, viewportSize, arrowOffset, radiusFraction, arrowAngle);
        }
        
        public static bool GetFittingPointerArrangement(this RectTransform arrowRt, Vector2 targetCenterFromScreenBottomLeft, Vector2 targetRectSize, Vector2 viewportSize
            , Vector2 arrowOffset, float radiusFraction, float arrowAngle)
        {
            Rect screenRect = new Rect(Vector2.zero, viewportSize);
            
            // The radius is half the target's diagonal times radiusFraction, laid along +x. A
            // 60x80 target has a diagonal of 100, so radiusFraction 1.2 gives (60, 0).
            var targetRectRadius = new Vector2(targetRectSize.magnitude * 0.5f, 0) * radiusFraction;
            var arrowSize = arrowRt.rect.size;
            var parentSize = arrowRt.parent.AsRt().rect.size;
            
            bool FittingTest(Vector2 offset, float angle)
            {
                // The radius is rotated about the origin by angle, so the arrow starts at that
                // distance from the target center in the chosen direction, before offset is added.
                var rotatedSizeOffset = 
                    targetRectRadius.TransformPoint(Vector2.zero, angle);
                var center = targetCenterFromScreenBottomLeft + rotatedSizeOffset + offset;

                //Arrow bounding box
                Span<Vector2> p = stackalloc Vector2[4];
                // The box has its left-edge midpoint at the origin and extends arrowSize.x along
                // +x, so after rotation it reaches outward from the circle point, away from the
                // target.
                p[0] = new Vector2(0, -arrowSize.y * 0.5f);
                p[1] = -p[0];
                p[2] = p[1] + new Vector2(arrowSize.x, 0);
                p[3] = p[0] + new Vector2(arrowSize.x, 0);
                
                var bounds = BoundingBox(p, center, angle);
                if (!screenRect.Contains(bounds))
                {
                    return false;
                }
                // Position and rotation are written only for a fitting box. Subtracting half the
                // parent size turns the bottom-left-based point into a position measured from the
                // parent's center.
                arrowRt.localPosition = center - parentSize * (.5f * Vector2.one);
                arrowRt.localRotation = Quaternion.Euler(0f, 0f, angle);
                return true;
            }

            // The || chain stops at the first placement that fits. With arrowAngle 30 the angles
            // tried are 210, -30, 30 and 150, each paired with the offset mirrored to that side;
            // if none fits, the arrow is left untouched.
            var tfp = 
                FittingTest(-arrowOffset, 180f + arrowAngle) ||
                FittingTest(new Vector2(arrowOffset.x, -arrowOffset.y), -arrowAngle) ||
                FittingTest(arrowOffset, arrowAngle) ||
                FittingTest(new Vector2(-arrowOffset.x, arrowOffset.y), 180f - arrowAngle);
            
            if(!tfp)
            {
                Debug.LogError("WTf ");
                return false;
            }

            return true;
        }

        public static Vector2 GetAbsoluteCenter(this RectTransform rt, float canvasScale)
        {
            // The pivot's distance from the rect center, scaled to world size, is removed from the
            // position. Example: pivot (0,0), size 100x50, unit scale, position (200,300) and
            // canvasScale 1 give (250,325).
            return 
                (   
                    (Vector2)rt.position 
                    - (rt.pivot - Vector2.one * 0.5f) * rt.rect.size 
                        * (Vector2)rt.lossyScale
                )
                / canvasScale;
        }
        
        public static Rect CalculateRectFromScreenBottomLeft(this RectTransform rt, float canvasScale)
        {
            return new Rect(rt.GetAbsoluteCenter(canvasScale) - rt.rect.size * 0.5f, rt.rect.size);
        }

        private static Rect BoundingBox(in Span<Vector2> points, Vector2 center, float angle)
        {
            CalculateSinusAndCos(angle, out var sin, out var cos);

            var min = Vector2.positiveInfinity;
            var max = Vector2.negativeInfinity;
            for (int i = 0; i < points.Length; i++)
            {
                // Each point is rotated about the origin, moved to center and written back into
                // the span, so the caller's points are overwritten.
                var p = center + points[i].TransformPoint(Vector2.zero, sin, cos);
                points[i] = p;
                if (p.x < min.x)
                {
                    min.x = p.x;
                }
                if (p.y < min.y)
                {
                    min.y = p.y;
                }
                if (p.x > max.x)
                {
                    max.x = p.x;
                }
                if (p.y > max.y)
                {
                    max.y = p.y;
                }
            }

            return new Rect(new Vector2(min.x, min.y), max - min);
        }

        public static Vector2 TransformPoint(this Vector2 point, Vector2 center, float angle)
        {
            CalculateSinusAndCos(angle, out var sin, out var cos);
            return point.TransformPoint(center, sin, cos);
        }

        public static Vector2 TransformPoint(this Vector2 point, Vector2 centerOfRotation, float sin, float cos)
        {
            // Rotates counterclockwise by the angle whose sine and cosine are given; (1,0) turned
            // 90 degrees about the origin becomes (0,1).
            return new Vector2(
                centerOfRotation.x 
                + (point.x - centerOfRotation.x) * cos 
                - (point.y - centerOfRotation.y) * sin,
                centerOfRotation.y 
                + (point.x - centerOfRotation.x) * sin 
                + (point.y - centerOfRotation.y) * cos
            );
        }

        public static void CalculateSinusAndCos(float angle, out float sin, out float cos)
        {
            var radian = angle * Mathf.Deg2Rad;
            sin  = Mathf.Sin(radian);
            cos = Mathf.Cos(radian);
        }

        public static void AnchorToBottomLeft(this RectTransform rt)
        {
            // With both anchors at zero, anchoredPosition is measured from the parent's
            // bottom-left corner.
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
        }

        public static bool Contains(this in Rect rect, in Rect other)
        {
            var pos = other.position;
            // Only the bottom-left and top-right corners are tested, which covers the whole rect
            // when its size is positive.
            return rect.Contains(pos) && rect.Contains(pos + other.size);
        }

        public static IEnumerator MoveWithCurrentAnchor(this RectTransform rt, Vector2 pos, float duration)
        {
            Vector2 _p = rt.anchoredPosition;
            // Speed is distance over duration, so the move runs at constant speed: 200 units over
            // 0.5 s means 400 units per second.
            float delta = Vector3.Distance(_p, pos) / duration;
            while (true)
            {
                _p = Vector2.MoveTowards(_p, pos, delta * Time.deltaTime);
                rt.anchoredPosition = _p;
                // MoveTowards never overshoots, so _p eventually equals pos exactly and the loop
                // ends; anchoredPosition is overwritten from _p every frame.
                if (_p == pos)
                    break;
                
                yield return null;
            }
        }

        public static Rect GetCenteredRect(Vector2 viewportSize, float sizeFraction)
        {
            var size = viewportSize * sizeFraction;
            // Example: a 1000x800 viewport with sizeFraction 0.5 gives a 500x400 rect at
            // (250,200).
            return new Rect((viewportSize - size) * 0.5f, size);
        }

        public static Vector2 ClampToRect(this Vector2 position, in Rect rect)
        {
            return new Vector2(
                Mathf.Clamp(position.x, rect.xMin, rect.xMax), 
                Mathf.Clamp(position.y, rect.yMin, rect.yMax));
        }
    }
}
