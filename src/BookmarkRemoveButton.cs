/*
 * A remove button for a Bookmark that appears on hover. Show and Hide tween its scale between zero
 * and one over 0.2 seconds, and the isVisible guard stops repeated calls from restarting the
 * tween. A click delegates to Bookmark.Remove, and the button is interactable only while visible.
 */
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using UnityEngine;

public class BookmarkRemoveButton : MonoBehaviour, IInteractable, IDartsRaycastClickListener, IDartsRaycastMouseEnterListener, IDartsRaycastMouseExitListener
{
    [SerializeField] private Bookmark bookmark;
    [SerializeField] private InteractionType interactionType;

    private bool isVisible;
    
    public void Show()
    {
        if (this.isVisible)
        {
            return;
        }

        this.isVisible = true;
        // Killing any running scale tween first stops an unfinished hide from fighting the new
        // show (Hide does the same in reverse).
        this.transform.DOKill();
        this.transform.DOScale(Vector3.one, 0.2f);
    }

    public void Hide()
    {
        if (!this.isVisible)
        {
            return;
        }
        
        this.isVisible = false;
        this.transform.DOKill();
        this.transform.DOScale(Vector3.zero, 0.2f);
    }
    
    public InteractionType InteractionType => this.interactionType;
    public bool CanInteract() => this.isVisible;

    public void MouseClick()
    {
        this.bookmark.Remove();
    }

    public void MouseEnter()
    {
        this.Show();
    }

    public void MouseExit()
    {
        // The button stays visible if the cursor has moved onto its bookmark; Bookmark.MouseExit
        // makes the mirror check for this button.
        if (!this.bookmark ||
            GameModulesHandler.GlobalModules.GetModule<InputModule>().Raycaster.EnteredHoverObject == this.bookmark.gameObject)
        {
            return;
        }
        
        this.Hide();
    }
}
