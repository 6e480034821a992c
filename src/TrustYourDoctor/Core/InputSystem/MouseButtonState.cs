/*
 * Byte-sized marker telling whether a mouse button went down, went up, or neither.
 */
namespace TrustYourDoctor.Core.InputSystem {
    public enum MouseButtonState : byte {
        None, Down, Up
    }
}
