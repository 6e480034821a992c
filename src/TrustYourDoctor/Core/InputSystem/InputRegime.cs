/*
 * Names the input schemes; KeyboardAndMouse shares Desktop's value, so the two compare equal.
 */
namespace TrustYourDoctor.Core.InputSystem {
    public enum InputRegime {
        NONE,
        Desktop,
        Gamepad,
        KeyboardAndMouse = Desktop
    }
}
