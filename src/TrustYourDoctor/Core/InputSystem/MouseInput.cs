/*
 * Screen-space pointer position with helpers that test it against a camera's pixel rect and cast a
 * ray through it.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.InputSystem
{
    public struct MouseInput 
    {
        public Vector2 MousePosition;

        public bool Validate(Camera cam)
        {
            return cam.pixelRect.Contains(MousePosition);
        }

        public Ray GetRay(Camera cam)
        {
            return cam.ScreenPointToRay(MousePosition);
        }
    }
}
