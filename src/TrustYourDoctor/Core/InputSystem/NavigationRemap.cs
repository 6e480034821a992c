/*
 * On Awake, it replaces the move action of the UI input module on this object with the assigned
 * singularMove reference.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;

namespace TrustYourDoctor.Core.InputSystem
{
    public class NavigationRemap : MonoBehaviour
    {
        public InputActionAsset inputActionsAsset;
        public InputActionReference singularMove;

        private void Awake()
        {
            GetComponent<InputSystemUIInputModule>().move = singularMove;
        }
    }
}
