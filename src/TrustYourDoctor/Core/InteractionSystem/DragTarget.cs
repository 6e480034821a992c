/*
 * Draggable world object. On mouse down it claims the drag from the shared module, records its
 * start position and camera-space depth, and disables its collider. While dragging, it projects
 * the mouse onto that depth so the object follows the cursor. On mouse up it ends the drag,
 * re-enables the collider and can snap back. A sibling IDragEventReceiver gets the drag callbacks.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;

namespace TrustYourDoctor.Core.InteractionSystem
{
    public class DragTarget : MonoBehaviour, IDartsRaycastMouseUpListener, IDartsRaycastMouseDownListener, IDartsRaycastMouseDragListener, IDragController
    {
        public bool ReturnToPosition = true;
        [HideInInspector]
        public Camera RelativeCamera;
        [SerializeField]
        private Collider dragCollider;
        private IDragEventReceiver receiver;
        private float depth;
        private Vector3 originalPos;
        private bool dragging;

        public Vector3 OriginalPosition => originalPos;
        public IDragEventReceiver Receiver => receiver;

        private void Awake()
        {
            if (!dragCollider)
            {
                dragCollider = GetComponent<Collider>();
            }
            if (!TryGetComponent(out receiver))
            {
                // Without a receiver the component removes itself.
                Destroy(this);
            }
        }

        private void Start()
        {   
            if (!RelativeCamera)
            {
                RelativeCamera = GameModulesHandler.GameModules.GetModule<CameraModule>().Camera;
            }
        }

        private void OnDestroy()
        {
            // If the object is destroyed mid-drag, the drag is killed and the receiver, when still
            // alive, is told the drop failed.
            if (GameModulesHandler.GameModules.GetModule<DragAndDropModule>().KillDrag(this))
            {
                // The Component cast with Unity's bool check skips a receiver that is already
                // destroyed.
                if (receiver as Component)
                {
                    receiver.OnDropFailed();
                    dragCollider.enabled = true;
                }
            }
        }

        public void SetDepth(float depth)
        {
            this.depth = depth;
        }
        
        public void MouseUp()
        {
            var dragModule = GameModulesHandler.GameModules.GetModule<DragAndDropModule>();
            // A mouse up that doesn't end this controller's drag leaves everything unchanged.
            if(!dragModule.ExitDragState(this))
            {
                return;
            }
            dragging = false;
            dragCollider.enabled = true;

            if (ReturnToPosition)
            {
                transform.position = originalPos;
            }
        }

        public void MouseDown()
        {
            if(!GameModulesHandler.GameModules.GetModule<DragAndDropModule>().EnterDragState(this))
            {
                return;
            }
            dragging = true;
            var pos = RelativeCamera.transform.InverseTransformPoint(transform.position);
            // The object's camera-space z is kept so the drag stays on the plane parallel to the
            // screen through its start position.
            depth = pos.z;
            originalPos = transform.position;
            // With its own collider off, the dragged object no longer takes raycasts aimed at what
            // lies under the cursor.
            dragCollider.enabled = false;
        }

        public void MouseDrag()
        {
            if (!dragging)
            {
                return;
            }

            receiver.OnDrag();

            MouseInput mouseInput = GameModulesHandler.GlobalModules.GetModule<InputModule>().Raycaster.GetMousePosition();

            // Example: the mouse at (400, 300) with depth 5 maps to the world point 5 units in
            // front of the camera under that pixel.
            Vector3 mousePos = new Vector3(mouseInput.MousePosition.x, mouseInput.MousePosition.y, depth);
            Vector3 worldPos = RelativeCamera.ScreenToWorldPoint(mousePos);

            transform.position = worldPos;
        }
    }
}
