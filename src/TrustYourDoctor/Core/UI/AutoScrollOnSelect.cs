/*
 * Scrolls the nearest parent NavigatableScrollRect so that a selected element becomes visible. On
 * selection, or at Start if the element is already selected, it measures the element and the
 * viewport in the content's space. It then turns the overhang into a change of normalized scroll
 * position and animates toward it in a coroutine. An AutoScrollSpeed of zero or less turns this
 * off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

namespace TrustYourDoctor.Core.UI
{
    public class AutoScrollOnSelect : MonoBehaviour, ISelectHandler
    {
        private NavigatableScrollRect _scrollRect;
    
        protected void Start()
        {
            _scrollRect = GetComponentInParent<NavigatableScrollRect>();
            if (!_scrollRect)
            {
                // Without a parent scroll rect the component removes itself instead of checking on
                // every selection.
                Destroy(this);
                return;
            }

            // Covers an element selected before Start ran, since OnSelect skips scrolling while
            // the scroll rect is still unset.
            if (EventSystem.current.currentSelectedGameObject == gameObject && _scrollRect.AutoScrollSpeed > 0f)
                ScrollToView();
        }

        public void OnSelect(BaseEventData eventData)
        {
            if (_scrollRect && _scrollRect.AutoScrollSpeed > 0f)
                ScrollToView();
        }

        void ScrollToView()
        {
            var viewport = _scrollRect.viewport;
            var content = _scrollRect.content;
            var currentItem = transform as RectTransform;

            var startPosition = _scrollRect.normalizedPosition;
            var endPosition = startPosition;
            var scrollNeeded = false;    

            // Both rectangles are brought into the content's local space so their edges can be
            // compared in one frame.
            var targetBounds = GetWorldBounds(content, currentItem);
            var viewportBounds = GetWorldBounds(content, viewport);

            if (_scrollRect.vertical)
            {
                var scrollableHeight = (content.rect.height - viewport.rect.height);
            
                // Content no taller than the viewport cannot scroll, and this check also avoids
                // dividing by zero.
                if (scrollableHeight > 0)
                {
                    float deltaY = 0f;
                
                    // The top edge is checked first, so an element taller than the viewport is
                    // aligned to its top.
                    if (targetBounds.max.y > viewportBounds.max.y)
                    {
                        // The overhang is expressed as a fraction of the scrollable range. With
                        // content 1000 high and a viewport of 400, the range is 600, so an element
                        // 60 units above the viewport top adds 0.1, moving toward 1, the top.
                        deltaY = (targetBounds.max.y - viewportBounds.max.y) / scrollableHeight;
                        endPosition.y += deltaY;
                        scrollNeeded = true;
                    }
                    else if (targetBounds.min.y < viewportBounds.min.y)
                    {
                        deltaY = (targetBounds.min.y - viewportBounds.min.y) / scrollableHeight;
                        endPosition.y += deltaY;
                        scrollNeeded = true;
                    }
                
                    endPosition.y = Mathf.Clamp01(endPosition.y);
                }
            }

            if (_scrollRect.horizontal)
            {
                var scrollableWidth = (content.rect.width - viewport.rect.width);

                if (scrollableWidth > 0)
                {
                    float deltaX = 0f;

                    if (targetBounds.min.x < viewportBounds.min.x)
                    {
                        deltaX = (targetBounds.min.x - viewportBounds.min.x) / scrollableWidth;
                        endPosition.x += deltaX;
                        scrollNeeded = true;
                    }
                    else if (targetBounds.max.x > viewportBounds.max.x)
                    {
                        deltaX = (targetBounds.max.x - viewportBounds.max.x) / scrollableWidth;
                        endPosition.x += deltaX;
                        scrollNeeded = true;
                    }

                    endPosition.x = Mathf.Clamp01(endPosition.x);
                }
            }

            // Clamping can leave the position unchanged at either end, and then no animation
            // starts; any running animation is stopped first so two never fight over the position.
            if (scrollNeeded && endPosition != startPosition)
            {
                StopAllCoroutines();
                StartCoroutine(SmoothScroll(startPosition, endPosition));
            }
        }

        /// <summary>
        /// Returns the axis-aligned box around the child's four corners in the parent's local
        /// space, not in world space.
        /// </summary>
        static Bounds GetWorldBounds(RectTransform parent, RectTransform child)
        {
            var corners = new Vector3[4];
            child.GetWorldCorners(corners);

            for (int i = 0; i < 4; i++)
                corners[i] = parent.InverseTransformPoint(corners[i]);

            var bounds = new Bounds(corners[0], Vector3.zero);

            for (int i = 1; i < 4; i++)
                bounds.Encapsulate(corners[i]);

            return bounds;
        }

        IEnumerator SmoothScroll(Vector2 start, Vector2 end)
        {
            var t = 0f;
            while (t < 1f)
            {
                // Unscaled time keeps scrolling running while timeScale is 0. The animation lasts
                // 1 / AutoScrollSpeed seconds, for example 0.25 s at speed 4.
                t += Time.unscaledDeltaTime * _scrollRect.AutoScrollSpeed;
                _scrollRect.normalizedPosition = Vector2.Lerp(start, end, t);
                yield return null;
            }
        
            // Lerp clamps t, and this final assignment lands exactly on the end even when t
            // overshoots 1.
            _scrollRect.normalizedPosition = end;
        }
    }
}
