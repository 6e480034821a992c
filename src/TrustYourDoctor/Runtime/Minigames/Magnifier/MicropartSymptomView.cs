/*
 * Forwards a raycast mouse-down on this object to OnMouseDown subscribers; subclasses can override
 * MouseDown.
 */
using System;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Minigames.Magnifier
{
    public class MicropartSymptomView : MonoBehaviour, IDartsRaycastMouseDownListener
    {
        public event Action OnMouseDown;
        public virtual void MouseDown()
        {
            OnMouseDown?.Invoke();
        }
    }
}
