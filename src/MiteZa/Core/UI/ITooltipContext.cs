/*
 * Supplies an arbitrary object to serve as context for a tooltip.
 */
namespace MiteZa.Core.UI
{
    public interface ITooltipContext
    {
        public object TooltipContext { get; }
    }
}
