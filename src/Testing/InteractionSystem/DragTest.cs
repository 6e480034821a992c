/*
 * Logs each drag callback it receives, including the drop target on a successful drop, followed by
 * its GameObject's name.
 */
using TrustYourDoctor.Core.InteractionSystem;
using UnityEngine;

namespace Testing.InteractionSystem
{
    public class DragTest : MonoBehaviour, IDragEventReceiver
    {
        public void OnBeginDrag()
        {
            ShowDebug("BeginDrag");
        }

        public void OnDrag()
        {
            ShowDebug("Drag");
        }

        public void OnDrop(DropTarget target)
        {
            ShowDebug($"Drop on {target} from");
        }

        public void OnDropFailed()
        {
            ShowDebug("Drop fail");
        }

        /// <summary>
        /// Passing gameObject as the log context makes clicking the message in the Unity console
        /// highlight the object.
        /// </summary>
        private void ShowDebug(string prefix)
        {
            Debug.Log(prefix + " " + gameObject.name, gameObject);
        }
    }
}
