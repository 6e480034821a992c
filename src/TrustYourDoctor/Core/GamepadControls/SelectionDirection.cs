/*
 * Four compass directions for gamepad selection, plus NONE as zero.
 */
namespace TrustYourDoctor.Core.GamepadControls
{
    public enum SelectionDirection
    {
        NONE,
        North,
        West,
        South,
        East
    }
}
