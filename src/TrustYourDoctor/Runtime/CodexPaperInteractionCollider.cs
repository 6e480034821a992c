/*
 * Forwards raycast mouse events on one codex sheet face to the illness codex module, tagged with
 * the serialized paper side, and pushes or pops this object on the cursor module's stack. It is
 * interactable only while the codex module reports that it can switch to the next page on that
 * side.
 */
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Runtime.UI;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime
{
    public class CodexPaperInteractionCollider : MonoBehaviour, IDartsRaycastMouseEnterListener, IDartsRaycastMouseExitListener, IDartsRaycastMouseMoveListener, IDartsRaycastClickListener, IInteractable
    {
        [SerializeField] private CodexPaperSide paperSide;
        [SerializeField] private InteractionType interactionType;
        
        public void MouseEnter()
        {
            GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().MouseEnter(paperSide);
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().AddCursor(this);
        }

        public void MouseExit()
        {
            IllnessCodexGameModule codexModule = GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>();
            // When the module lookup gives no live object, the codex notification is skipped, but
            // the cursor is still cancelled.
            if (codexModule)
            {
                codexModule.MouseExit(paperSide);
            }

            GameModulesHandler.GlobalModules.GetModule<CursorModule>().CancelCursor(this);
        }

        public void MouseMove()
        {
            // Casts a fresh ray from the camera through the mouse and uses the texture coordinate
            // of the nearest hit. Unity fills that coordinate only for mesh colliders. When
            // nothing is hit, the pointer is not updated.
            if (Physics.Raycast(GameModulesHandler.GameModules.GetModule<CameraModule>().Camera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit) == false) { return; }
            GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().UpdatePointerPosition(paperSide, hit.textureCoord);
        }

        public void MouseClick()
        {
            GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().ProcessClick(paperSide);
        }
        
        public bool CanInteract()
        {
            return GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().CanSwitchToNextPage(paperSide);
        }

        public InteractionType InteractionType => interactionType;
    }
}
