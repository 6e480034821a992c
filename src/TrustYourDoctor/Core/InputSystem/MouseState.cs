/*
 * Pairs a button's down/up transition with a separate flag for whether the mouse button is held.
 */
namespace TrustYourDoctor.Core.InputSystem {
    public struct MouseState {
        public MouseButtonState MouseButtonDownOrUp;
        public bool MouseButton;
    }
}
