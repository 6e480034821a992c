/*
 * Exposes a read-only integer priority value on any implementing type.
 */
namespace MibeFen.com.MiteZa.Common.Miscellaneous
{
    public interface IPriority
    {
        int Priority { get; }
    }
}
