using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Global, so that it is seen by callers that do not import MiteZa.Extensions.
/// </summary>
public static class RandomElementExtensions
{
    /// <summary>
    /// A uniformly random item, or default when the source is null or empty.
    /// </summary>
    public static T TryRandomElement<T>(this IEnumerable<T> source)
    {
        if (source == null)
        {
            return default;
        }

        var list = source as IList<T> ?? source.ToList();
        return list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];
    }
}
