using System.Collections.Generic;
using MiteZa.Extensions;

/// <summary>
/// Global, so that it is seen by callers that do not import MiteZa.Extensions.
/// </summary>
public static class RandomElementExtensions
{
    /// <summary>
    /// A uniformly random item, or default when the source is null or empty.
    /// </summary>
    public static T TryRandomElement<T>(this IEnumerable<T> source) => source.GetRandom();
}
