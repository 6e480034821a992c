/*
 * Displays a chalk drawing on a board through an animator; the board is visible only while a
 * picture is shown and the room is lit.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Core.Dialogues
{
    public class MuteDialogueView : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private BoardDrawing board;

        private string drawingTarget;

        [HideInInspector] private bool isLit = false;
        [HideInInspector] private bool isShown = false;

        public Action OnPictureShown = null;

        /// <summary>
        /// Write-only; each set recomputes visibility from both flags.
        /// </summary>
        public bool IsLit
        {
            set
            {
                isLit = value;
                board.gameObject.SetActive(isShown && isLit);
            }
        }

        public void ChangeDrawing(string entry)
        {
            drawingTarget = entry;
            animator.SetTrigger("BeginDraw");
		}

        public void A_HidePic()
        {
            AudioManager.instance.TransitionManager.GetSound(AudioManager.instance.references.chalk, false, true, true, true).Play(transform.position);
            isShown = false;
            board.gameObject.SetActive(false);
        }

        public void A_ChangePic()
        {
            // A null target hides the board without marking a picture as shown or firing
            // OnPictureShown.
            if (drawingTarget == null)
            {
                board.gameObject.SetActive(false);
			}
            else
            {
                isShown = true;
                board.gameObject.SetActive(isLit);

                board.SetVisual(drawingTarget);
                // Fires after the visual is set, which lets MuteDialoguePresenter start the
                // entry's wait time.
                OnPictureShown?.Invoke();
            }
		}

        public void Leave()
        {
            // Restarts the Appear state from its beginning on layer 0 and hides the board.
            animator.Play("Appear", 0, 0f);
            board.gameObject.SetActive(false);
		}
    }
}
