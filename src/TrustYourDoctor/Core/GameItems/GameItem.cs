/*
 * Makes a placed item a clickable, hoverable scene object. Entering the item with the mouse starts
 * a coroutine that lifts and bobs the visual and registers the item with the cursor module.
 * Leaving stops that coroutine, starts one that lowers the visual back and cancels the cursor.
 * Clicks are re-raised through the Clicked event, which the owning GameItemPoint forwards.
 */
using System;
using System.Collections;
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using UnityEngine;

namespace TrustYourDoctor.Core.GameItems
{
    public class GameItem : MonoBehaviour, IDartsRaycastMouseEnterListener, IDartsRaycastMouseExitListener,
        IDartsRaycastClickListener, IInteractable
    {
        public event Action<GameItem> Clicked;
        public GameItemInfo gameItemInfo;

        [SerializeField] private bool moveUpAndDown = true;
        [SerializeField] private bool hoverAnimation = true;
        public Transform visual;
        public Transform placementTransform;

        [SerializeField] private FMODUnity.EventReference placementSound;

        private bool _isHovered;

        private Coroutine _hoverCoroutine;

        [NonSerialized] public GameItemPoint itemPoint;

        /// <summary>
        /// Overrides that skip base.OnPlaced lose the placement sound unless they call
        /// PlayPlacementSound themselves.
        /// </summary>
        public virtual void OnPlaced()
        {
            PlayPlacementSound();
        }

        public virtual void OnContinue()
        {
            /*Do nothing*/
        }

        protected void PlayPlacementSound()
        {
            if (!placementSound.IsNull)
                AudioManager.instance.PlayOneShot(placementSound, transform.position);
        }

        /// <summary>
        /// Never ends on its own; only MouseExit or another MouseEnter stops it. The visual moves
        /// at up to 3 units/s toward a point 0.05 above the item, bobbing ±0.02 at 5 rad/s when
        /// moveUpAndDown is set.
        /// </summary>
        public IEnumerator EHovered()
        {
            Vector3 targetPosition = transform.position + Vector3.up * 0.05f;

            float startTime = Time.time;

            while (true)
            {
                Vector3 newPosition;
                if (moveUpAndDown)
                {
                    float time = Time.time - startTime;
                    newPosition = targetPosition + Vector3.up * (Mathf.Sin(time * 5f) * 0.02f);
                }
                else
                {
                    newPosition = targetPosition;
                }

                visual.position = Vector3.MoveTowards(visual.position, newPosition,
                    Time.deltaTime * 3f);
                yield return null;
            }
        }

        /// <summary>
        /// Moves at 1 unit/s, slower than the lift. MoveTowards lands exactly on the target, so the
        /// equality test ends the loop.
        /// </summary>
        public IEnumerator EUnhovered()
        {
            while (visual.position != transform.position)
            {
                visual.position =
                    Vector3.MoveTowards(visual.position, transform.position, Time.deltaTime);
                yield return null;
            }

            _hoverCoroutine = null;
        }

        /// <summary>
        /// The previous coroutine is stopped first so that lift and return never fight over
        /// visual.position.
        /// </summary>
        public void MouseEnter()
        {
            if (_hoverCoroutine != null) StopCoroutine(_hoverCoroutine);
            _isHovered = true;
            if (hoverAnimation)
                _hoverCoroutine = StartCoroutine(EHovered());
            GameModulesHandler.GlobalModules.GetModule<CursorModule>()
                .AddCursor(this);
        }

        public void MouseExit()
        {
            if (_hoverCoroutine != null) StopCoroutine(_hoverCoroutine);
            _isHovered = false;
            if (hoverAnimation)
                _hoverCoroutine = StartCoroutine(EUnhovered());
            GameModulesHandler.GlobalModules.GetModule<CursorModule>()
                .CancelCursor(this);
        }

        public virtual void MouseClick()
        {
            Clicked?.Invoke(this);
        }

        public InteractionType InteractionType => interactionType;

        public virtual bool CanInteract() => true;

        [SerializeField] private InteractionType interactionType;
    }
}
