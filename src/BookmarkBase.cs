/*
 * A hoverable, clickable bookmark tied to a page number. Hovering registers it with the cursor
 * module. Clicking publishes a bookmark-clicked event with the page on the codex event bus, but
 * only while the codex module allows page changes.
 */
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class BookmarkBase : MonoBehaviour, IDartsRaycastClickListener, IDartsRaycastMouseEnterListener, IDartsRaycastMouseExitListener, IInteractable
{
    [SerializeField] private InteractionType interactionType;

    public int page;

    public InteractionType InteractionType => this.interactionType;

    public bool CanInteract()
    {
        return GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().canChangePage;
    }

    public virtual void MouseClick()
    {
        this.MoveToBookmark();
    }

    public virtual void MouseEnter()
    {
        GameModulesHandler.GlobalModules.GetModule<CursorModule>().AddCursor(this);
    }

    public virtual void MouseExit()
    {
        GameModulesHandler.GlobalModules.GetModule<CursorModule>().CancelCursor(this);
    }

    public void MoveToBookmark()
    {
        // CanInteract checks the same flag, but MoveToBookmark is public and reachable directly,
        // so it repeats the guard itself.
        if (!GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().canChangePage)
        {
            return;
        }
        
        // The page is only broadcast; turning to it is up to listeners on the codex event bus.
        GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.InvokeBookmarkClicked(this.page);
    }
}
