/*
 * Dispatches Unity UI pointer events by hand from the mouse and a PointerEventData handed in by
 * its owner, raycasting one GraphicRaycaster instead of letting the EventSystem pick targets.
 * Process runs HandlePointer only when the camera, canvas, raycaster and event data are all
 * assigned, which CompositePointerInputModule does when it switches to this module. Each pass
 * raycasts, updates hover, then handles press, drag start, ongoing drag, release and scroll in
 * that order, keeping press and drag state in fields between passes. DeactivateModule sends the
 * closing events for any press, drag or hover still open and then resets that state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class BookInputModule : PointerInputModule
{

    public Camera uiCamera;
    public GraphicRaycaster raycaster;
    public RectTransform canvasRectTransform;

    /// <summary>
    /// Shared with the owner that set it; HandlePointer reads its position but never writes it, so
    /// the owner must keep the position current.
    /// </summary>
    public PointerEventData pointerEventData;
    private List<RaycastResult> raycastResults;
    /// <summary>
    /// Object under the pointer after the last pass; each pass compares against it so exit and
    /// enter fire only when the target changes.
    /// </summary>
    private GameObject currentHoveredObject;
    private GameObject dragObject;
    private bool isPointerDown;
    private bool wasPointerDownLastFrame;
    /// <summary>
    /// Target of the last button-down; it gets pointer up on release, and a click if the release is
    /// over it with no drag.
    /// </summary>
    private GameObject lastPressedObject;
    private bool isDragging;
    /// <summary>
    /// Set once a drag begins for the current press, so beginDrag fires at most once per press.
    /// </summary>
    private bool hasDragStarted;

    /// <summary>
    /// True when the last raycast hit anything, whether or not any handler took an event; cleared
    /// on deactivation.
    /// </summary>
    [HideInInspector]
    public bool pointerIsOverUI;

    /// <summary>
    /// Write-only, so the owner can hand in its event data; reads go through the public field.
    /// </summary>
    public PointerEventData PointerEventData { set => pointerEventData = value; }

    protected override void Start()
    {
        base.Start();
        // Created once here; each pass clears and refills it instead of allocating a new list.
        raycastResults = new List<RaycastResult>();
    }

    public override void Process()
    {
        if (IsValid())
        {
            HandlePointer();
        }
    }

    public override void DeactivateModule()
    {
        base.DeactivateModule();

        // Ends an open drag on its source first, then closes the press, the same order a normal
        // release uses.
        if (isDragging && dragObject != null)
        {
            ExecuteEvents.Execute(dragObject, pointerEventData, ExecuteEvents.endDragHandler);
            dragObject = null;
            pointerEventData.pointerDrag = null;
        }

        // Only pointer up is sent here; an interrupted press never produces a click.
        if (isPointerDown && lastPressedObject != null)
        {
            ExecuteEvents.Execute(lastPressedObject, pointerEventData, ExecuteEvents.pointerUpHandler);
            lastPressedObject = null;
            pointerEventData.pointerPress = null;
            pointerEventData.rawPointerPress = null;
        }

        // isDragging is still set here because the flags reset only at the end; unlike a normal
        // release, this drop goes to the hovered object even when it is the dragged object itself.
        if (isDragging && currentHoveredObject != null)
        {
            ExecuteEvents.Execute(currentHoveredObject, pointerEventData, ExecuteEvents.dropHandler);
        }

        // Clean exit state
        if (currentHoveredObject != null)
        {
            ExecuteEvents.Execute(currentHoveredObject, pointerEventData, ExecuteEvents.pointerExitHandler);
            currentHoveredObject = null;
        }

        // Reset last so the checks above still see the state of the interrupted gesture.
        isPointerDown = false;
        isDragging = false;
        hasDragStarted = false;
        pointerIsOverUI = false;
    }

    private bool IsValid()
    {
        // The bool casts use Unity's object check, so a destroyed camera or canvas counts as
        // missing and Process does nothing.
        return (bool)uiCamera &&
               (bool)canvasRectTransform &&
               pointerEventData != null &&
               !(raycaster is null);
    }

    private void HandlePointer()
    {
        raycastResults.Clear();
        // The raycast uses pointerEventData.position, so hits reflect wherever the owner last
        // placed the pointer.
        raycaster.Raycast(pointerEventData, raycastResults);
        pointerIsOverUI = raycastResults.Count > 0;

        GameObject hoveredObject = null;

        if (pointerIsOverUI)
        {
            // Find highest depth element
            int highestDepth = int.MinValue;
            // Keeps the first result with the greatest depth: with depths 3, 7, 5 the pick is
            // index 1, and a tie keeps the earlier entry because the test is strictly greater.
            int idx = -1;
            for (int i = 0; i < raycastResults.Count; i++)
            {
                if (raycastResults[i].depth > highestDepth)
                {
                    highestDepth = raycastResults[i].depth;
                    idx = i;
                }
            }

            var topResult = raycastResults[idx];
            hoveredObject = topResult.gameObject;
        }

        // Handle hover state change
        if (currentHoveredObject != hoveredObject)
        {
            // Exit previous
            if (currentHoveredObject != null)
            {
                // Exit is sent before enter, so the old target learns it was left before the new
                // one is entered.
                ExecuteEvents.Execute(currentHoveredObject, pointerEventData, ExecuteEvents.pointerExitHandler);
            }

            // Enter new
            if (hoveredObject != null)
            {
                ExecuteEvents.Execute(hoveredObject, pointerEventData, ExecuteEvents.pointerEnterHandler);
            }

            currentHoveredObject = hoveredObject;
        }

        // Get input states
        bool currentInputDown = Input.GetMouseButtonDown(0);
        // Button 0 is read from the legacy Input class, not from the event data; a press and
        // release in the same frame are both handled in this one pass, giving down, up and click.
        bool currentInputUp = Input.GetMouseButtonUp(0);

        // Update raycast result for press events
        pointerEventData.pointerPressRaycast = raycastResults.Count > 0 ? raycastResults[0] : new RaycastResult();

        // Handle button down
        if (currentInputDown && currentHoveredObject != null)
        {
            // A press lands only when something is hovered; a press over empty space leaves
            // isPointerDown false, so no drag can begin from it.
            ExecuteEvents.Execute(currentHoveredObject, pointerEventData, ExecuteEvents.pointerDownHandler);

            lastPressedObject = currentHoveredObject;
            // pressPosition is the origin for the drag threshold below.
            pointerEventData.pressPosition = pointerEventData.position;
            pointerEventData.pointerPress = currentHoveredObject;
            pointerEventData.rawPointerPress = currentHoveredObject;
            isPointerDown = true;
            hasDragStarted = false;
        }

        // Handle drag initiation (check every frame while pointer is down)
        if (isPointerDown && !hasDragStarted)
        {
            Vector2 moveDelta = pointerEventData.position - pointerEventData.pressPosition;
            // A squared distance over 10 means more than about 3.16 units from the press point: a
            // move of (3, 1) gives 10 and starts no drag, while (3, 2) gives 13 and does.
            if (moveDelta.sqrMagnitude > 10f && lastPressedObject != null)
            {
                // beginDrag goes to the pressed object even if the pointer has since moved off it.
                ExecuteEvents.Execute(lastPressedObject, pointerEventData, ExecuteEvents.beginDragHandler);
                dragObject = lastPressedObject;
                isDragging = true;
                hasDragStarted = true;
                pointerEventData.pointerDrag = dragObject;
            }
        }

        // Handle continuous dragging
        if (isDragging && dragObject != null)
        {
            // Fires on every pass while dragging, including the pass that began the drag and the
            // release pass, whether or not the pointer moved.
            ExecuteEvents.Execute(dragObject, pointerEventData, ExecuteEvents.dragHandler);
        }

        // Handle button up
        if (currentInputUp)
        {
            // Always execute pointer up
            if (lastPressedObject != null)
            {
                // Pointer up goes to the pressed object, not to whatever is under the pointer now.
                ExecuteEvents.Execute(lastPressedObject, pointerEventData, ExecuteEvents.pointerUpHandler);
            }

            // Handle drop
            if (isDragging && currentHoveredObject != null && currentHoveredObject != dragObject)
            {
                // A drop onto the dragged object itself is skipped.
                ExecuteEvents.Execute(currentHoveredObject, pointerEventData, ExecuteEvents.dropHandler);
            }

            // Handle end drag
            if (isDragging && dragObject != null)
            {
                ExecuteEvents.Execute(dragObject, pointerEventData, ExecuteEvents.endDragHandler);
            }

            // Handle click (if no drag occurred)
            if (!isDragging && lastPressedObject == currentHoveredObject)
            {
                // A click needs no drag and a release over the pressed object, so sliding off the
                // target ends with no click even when the slide stayed under the drag threshold.
                ExecuteEvents.Execute(lastPressedObject, pointerEventData, ExecuteEvents.pointerClickHandler);
            }

            // Cleanup states
            isPointerDown = false;
            // Cleared on every release, including one with no matching press, so the next press
            // starts from a clean state.
            isDragging = false;
            hasDragStarted = false;
            lastPressedObject = null;
            dragObject = null;
            pointerEventData.pointerPress = null;
            pointerEventData.rawPointerPress = null;
            pointerEventData.pointerDrag = null;
        }

        Vector2 scrollDelta = Input.mouseScrollDelta;
        // Fires only when the wheel delta's squared length exceeds 0.001; for example, a y of 0.1
        // gives 0.01 and fires.
        if (scrollDelta.sqrMagnitude > 0.001f && currentHoveredObject != null)
        {
            // Written only while scrolling, so on other passes the event data keeps the last
            // scroll value.
            pointerEventData.scrollDelta = scrollDelta;
            ExecuteEvents.Execute(currentHoveredObject, pointerEventData, ExecuteEvents.scrollHandler);
        }

        wasPointerDownLastFrame = isPointerDown;
    }

    private void HandlePointer_Old()
    {

        // Manage input
        pointerEventData.scrollDelta = Input.mouseScrollDelta;

        raycastResults.Clear();

        raycaster.Raycast(pointerEventData, raycastResults);

        pointerIsOverUI = raycastResults.Count > 0;

        GameObject hoveredObject = null;

        if (raycastResults.Count > 0)
        {
            int highestDepth = int.MinValue;
            int hoveredIndex = -1;

            // Find the element with the highest depth
            for (int i = 0; i < raycastResults.Count; i++)
            {
                if (raycastResults[i].depth > highestDepth)
                {
                    highestDepth = raycastResults[i].depth;
                    hoveredIndex = i;
                }
            }

            GameObject topObject = raycastResults[hoveredIndex].gameObject;

            // Check for scrollable ScrollRect
            if (topObject.GetComponent<ScrollRect>() != null)
            {
                HandleScroll(raycastResults[hoveredIndex]);
            }
            // Handle button clicks for all buttons in raycast results
            else if (topObject.GetComponent<Button>() != null && Input.GetMouseButtonDown(0)) // Single left-click
            {
                ExecuteEvents.Execute(topObject, pointerEventData, ExecuteEvents.pointerClickHandler);
            }

            if (topObject.GetComponent<Selectable>() != null) // Only selectable objects
            {
                hoveredObject = topObject;
            }
        }


        // Handle hover events
        if (currentHoveredObject != null && currentHoveredObject != hoveredObject)
        {
            ExecuteEvents.Execute(currentHoveredObject, pointerEventData, ExecuteEvents.pointerExitHandler);
        }

        if (hoveredObject != null && currentHoveredObject != hoveredObject)
        {
            ExecuteEvents.Execute(hoveredObject, pointerEventData, ExecuteEvents.pointerEnterHandler);
        }

        currentHoveredObject = hoveredObject;

        // Manage scroll
        pointerEventData.scrollDelta = new Vector2(0, Math.Sign(Input.GetAxisRaw("Mouse ScrollWheel")));

        // Handle scroll events
        if (currentHoveredObject && Mathf.Abs(pointerEventData.scrollDelta.y) > 0)
        {
            ExecuteEvents.Execute(currentHoveredObject, pointerEventData, ExecuteEvents.scrollHandler);
        }
    }

    private void HandleScroll(RaycastResult result)
    {
        ScrollRect scrollRect = result.gameObject.GetComponent<ScrollRect>();
        if (scrollRect != null)
        {
            // Scrollwheel support
            float scrollDelta = Input.GetAxis("Mouse ScrollWheel");
            if (scrollDelta != 0)
            {
                scrollRect.verticalNormalizedPosition += scrollDelta;
            }

            // Dragging
            if (Input.GetMouseButton(0)) // LMB held down
            {
                // Convert current pointer position into local space
                Vector2 localPoint;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    canvasRectTransform,
                    pointerEventData.position,
                    uiCamera,
                    out localPoint
                );

                pointerEventData.position = localPoint;
                // Manually trigger drag events
                ExecuteEvents.Execute(result.gameObject, pointerEventData, ExecuteEvents.scrollHandler);
                ExecuteEvents.Execute(result.gameObject, pointerEventData, ExecuteEvents.dragHandler);
            }
        }
    }
}
