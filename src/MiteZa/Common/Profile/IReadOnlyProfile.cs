/*
 * Read-only view of a profile that exposes only its name.
 */
namespace MiteZa.Common.Profile
{
    public interface IReadOnlyProfile
    {
        public string ProfileName { get; }
    }
}
