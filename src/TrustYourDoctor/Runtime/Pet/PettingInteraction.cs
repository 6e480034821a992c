/*
 * Lets the player pet a creature by pressing and dragging on its collider. MouseDown plays a sound
 * and turns petting on. MouseDrag raycasts from the camera and, when it hits this object, sets a
 * target hand direction: the hit point's offset from the anchor times pettingMult. Update eases
 * the animator's hand parameters toward that target each frame and ends petting once the left
 * button is no longer held. MouseUp raises the pet-interacted event and sends the hand back to
 * zero at a slower speed.
 */
using MiteZa.GameModules;
using FMODUnity;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Pet
{
    public class PettingInteraction : MonoBehaviour,
        IDartsRaycastMouseDownListener,
        IDartsRaycastMouseUpListener,
        IDartsRaycastMouseDragListener,
        IInteractable
    {
        [SerializeField] private Transform anchor;
        [SerializeField] private Animator animator;

        [SerializeField] private InteractionType interactionType;

        [SerializeField] private float pettingMult = 2;

        [SerializeField, GUIDisable] private Vector2 pettingTargetDirection;
        [SerializeField, GUIDisable] private float moveTowardsSpeed;
        [SerializeField, GUIDisable] private bool pettingActive;

        private static readonly int HandX = Animator.StringToHash("HandX");
        private static readonly int HandY = Animator.StringToHash("HandY");
        public static readonly int IsPetting = Animator.StringToHash("IsPetting");

        [SerializeField] private EventReference pettingSound;
        private Vector2 _pettingDirection;

        /// <summary>
        /// Setter only: it stores the value and pushes x and y to the animator's hand parameters.
        /// </summary>
        private Vector2 PettingDirection
        {
            set
            {
                _pettingDirection = value;
                animator.SetFloat(HandX, value.x);
                animator.SetFloat(HandY, value.y);
            }
        }

        public InteractionType InteractionType => interactionType;

        public void PetWithShortcut()
        {
        }


        public void MouseDrag()
        {
            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            var ray = cameraModule.Camera.ScreenPointToRay(Input.mousePosition);

            if (!Physics.Raycast(ray, out var hit))
            {
                return;
            }

            if (hit.collider.gameObject != gameObject)
            {
                return;
            }

            // The world offset is cut to x and y by the Vector2 conversion. A hit 0.1 right of the
            // anchor with a multiplier of 2 gives x = 0.2.
            pettingTargetDirection = (hit.point - anchor.position) * pettingMult;
        }

        private void Update()
        {
            // MoveTowards limits each step to deltaTime times speed. At speed 10 and 60 fps, that
            // is about 0.17 per frame.
            PettingDirection = Vector2.MoveTowards(_pettingDirection, pettingTargetDirection,
                Time.deltaTime * moveTowardsSpeed);


            // Ends petting whenever the left button is up, even if no mouse-up reached this
            // object.
            if (pettingActive && !Input.GetMouseButton(0))
            {
                MouseUp();
            }

            // IsPetting is turned off here, not in MouseUp, so it clears on the frame after
            // release.
            if (!pettingActive) animator.SetBool(IsPetting, pettingActive);
        }

        public void MouseDown()
        {
            PlayPettingSound();
            moveTowardsSpeed = 10;
            animator.SetBool(IsPetting, true);
            pettingActive = true;
        }

        public void MouseUp()
        {
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventModule.InteractableEventBus.InvokePetInteracted();
            // Speed 1, against 10 while petting, lets the hand drift back to zero slowly.
            moveTowardsSpeed = 1;
            pettingTargetDirection = Vector2.zero;
            pettingActive = false;
        }

        public void PlayPettingSound()
        {
            AudioManager.instance.PlayOneShot(pettingSound, transform.position);
        }


        public bool CanInteract() => true;
    }
}
