/*
 * Registers a clickable, keyboard-navigable camera target with the camera module for as long as
 * the component is enabled. Clicks, taken from the raycast mouse callbacks or from the
 * IInteractable path, publish a focus-point-clicked event that the camera module turns into a
 * focus request. While the camera module has this point as current, the point's own collider is
 * switched off. The four neighbour links let directional input step from one point to another.
 */
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

/// <summary>
/// Represents a focus point in a level. For each in-level camera, only one focus point can be focused at a time.
/// Supports keyboard navigation if directions are set
/// </summary>
[SelectionBase]
public class CameraFocusPoint : MonoBehaviour, IDartsRaycastClickListener, IDartsRaycastMouseEnterListener, IDartsRaycastMouseExitListener, IInteractable
{
    [Space]
    public Transform point;

    /// <summary>
    /// Optional; disabled in OnFocus and re-enabled in OnUnfocus, with both null-checked.
    /// </summary>
    [SerializeField]
    private Collider pointCollider;

    /// <summary>
    /// Read by CameraModule when this point becomes current: a negative value sets the time
    /// module's focus-point scale to 1, and anything else, 0 included, is applied as is (0.5 gives
    /// 0.5).
    /// </summary>
    [SerializeField]
    [Tooltip("If negative, does not affect anything")]
    public float timeScaleWhenFocused = -1;

    [SerializeField] 
    [Tooltip("Always allow mouse interaction regardless of project settings")]
    private bool alwaysAllowMouseInteraction; // if true, mouse will be able to do a raycast from its position and interact with this FocusPoint

    /// <summary>
    /// Neighbour links read by TryGetNext and drawn by OnDrawGizmosSelected; any of them may be
    /// left empty.
    /// </summary>
    public CameraFocusPoint leftFocusPoint;
    public CameraFocusPoint rightFocusPoint;
    public CameraFocusPoint upFocusPoint;
    public CameraFocusPoint downFocusPoint;
    /// <summary>
    /// CameraModule lookups by type or key return the first registered point that matches, so
    /// duplicates after it are never picked.
    /// </summary>
    public FixedCamera.FocusPointsType cameraFocusType;
    public string key;

    [field: SerializeField]
    public InteractionType InteractionType { get; set; }

    /// <summary>
    /// Defaults to CanInteract, so a locked camera module makes every point unfocusable through
    /// CameraModule.FocusCamera.
    /// </summary>
    public virtual bool CanFocus => CanInteract();

    /// <summary>
    /// Registration and removal are paired, so the module's list holds only enabled points.
    /// </summary>
    private void OnEnable()
    {
        GameModulesHandler.GameModules.GetModule<CameraModule>().RegisterFocusPoint(this);
    }

    private void OnDisable()
    {
        GameModulesHandler.GameModules.GetModule<CameraModule>().UnregisterFocusPoint(this);
    }

    public virtual void OnFocus()
    {
        if (pointCollider)
        {
            pointCollider.enabled = false;
        }
    }

    public virtual void OnUnfocus()
    {
        if (pointCollider)
        {
            pointCollider.enabled = true;
        }
    }

    /// <summary>
    /// Horizontal input wins: (1, 1) is tested as x &gt; 0 and goes right, never up. The result is
    /// true only when the chosen neighbour exists. For (0, 0) the out value stays this and the
    /// result is false. For a missing neighbour the out value is that empty reference.
    /// </summary>
    public bool TryGetNext(Vector2Int argDirection, out CameraFocusPoint cameraFocusPoint)
    {
        cameraFocusPoint = this;

        if (argDirection.magnitude == 0)
            return false;
        if (argDirection.x > 0)
        {
            cameraFocusPoint = rightFocusPoint;
            return cameraFocusPoint;
        }

        if (argDirection.x < 0)
        {
            cameraFocusPoint = leftFocusPoint;
            return cameraFocusPoint;
        }

        if (argDirection.y > 0)
        {
            cameraFocusPoint = upFocusPoint;
            return cameraFocusPoint;
        }

        if (argDirection.y < 0)
        {
            cameraFocusPoint = downFocusPoint;
            return cameraFocusPoint;
        }

        return false;
    }

    /// <summary>
    /// Green is left, red right, blue up and yellow down; each line runs between the two points'
    /// transforms.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        if (leftFocusPoint)
        {
            Gizmos.DrawLine(point.position, leftFocusPoint.point.transform.position);
        }

        Gizmos.color = Color.red;
        if (rightFocusPoint)
        {
            Gizmos.DrawLine(point.position, rightFocusPoint.point.transform.position);
        }

        Gizmos.color = Color.blue;
        if (upFocusPoint)
        {
            Gizmos.DrawLine(point.position, upFocusPoint.point.transform.position);
        }

        Gizmos.color = Color.yellow;
        if (downFocusPoint)
        {
            Gizmos.DrawLine(point.position, downFocusPoint.point.transform.position);
        }
    }

    public virtual bool CanInteract()
    {
        return !GameModulesHandler.GameModules.GetModule<CameraModule>().isLocked;
    }

    /// <summary>
    /// CameraModule handles this event in OnFocusPointClick, which ignores it while the module is
    /// locked.
    /// </summary>
    public void Interact()
    {
        GameModulesHandler.GameModules.GetModule<EventGameModule>().CameraEventBus.InvokeFocusPointClicked(this);
    }
    
    /// <summary>
    /// All three mouse handlers do nothing unless alwaysAllowMouseInteraction is set; otherwise
    /// they return at once.
    /// </summary>
    public void MouseEnter()
    {
        if (!alwaysAllowMouseInteraction)
        {
            return;
        }
        
        GameModulesHandler.GlobalModules.GetModule<CursorModule>().AddCursor(this);
    }

    public void MouseExit()
    {
        if (!alwaysAllowMouseInteraction)
        {
            return;
        }
        
        GameModulesHandler.GlobalModules.GetModule<CursorModule>().CancelCursor(this);
    }

    public void MouseClick()
    {
        if (!alwaysAllowMouseInteraction)
        {
            return;
        }

        // The lock is checked here before the event is raised, and again in the module's handler.
        if (CanInteract())
        {
            Interact();
        }
    }
}
