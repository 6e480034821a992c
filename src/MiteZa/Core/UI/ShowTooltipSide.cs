/*
 * The four sides a tooltip can be shown on: up, right, down, left.
 */
namespace MiteZa.Core.UI
{
    public enum ShowTooltipSide
    {
        Up,
        Right,
        Down,
        Left
    }
}
