/*
 * MonoBehaviour that implements the raycast listener interfaces for click, enter, exit, up, down,
 * drag and move. It logs each callback with its GameObject's name, showing which pointer events
 * reach which object.
 */
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;

namespace Testing.InputSystem
{
    public class RaycastListenerTest : MonoBehaviour, IDartsRaycastListener, IDartsRaycastClickListener,
        IDartsRaycastMouseEnterListener, IDartsRaycastMouseExitListener, IDartsRaycastMouseUpListener,
        IDartsRaycastMouseDownListener, IDartsRaycastMouseDragListener, IDartsRaycastMouseMoveListener
    {
        /// <summary>
        /// Builds the log text as the prefix, a space, then the object name, e.g. "MouseDown on
        /// Cube".
        /// </summary>
        public string DebugText(string prefix)
        {
            return prefix + " " + gameObject.name;
        }

        public void MouseDown()
        {
            Debug.Log(DebugText("MouseDown on"));
        }

        public void MouseDrag()
        {
            Debug.Log(DebugText("MouseDrag on"));
        }

        public void MouseEnter()
        {
            Debug.Log(DebugText("MouseEnter to"));
        }

        public void MouseExit()
        {
            Debug.Log(DebugText("Mouse exit"));
        }

        public void MouseUp()
        {
            Debug.Log(DebugText("MouseUp from"));
        }

        public void MouseClick()
        {
            Debug.Log(DebugText("MouseClick on"));
        }

        public void MouseMove()
        {
            Debug.Log(DebugText("Mouse Move"));
        }
    }
}
