// Stand-in for Unity.VisualScripting's LINQ helpers (namespace Unity.VisualScripting): the sequence without its null items.
using System.Collections.Generic;
using System.Linq;

namespace Unity.VisualScripting
{
    public static class LinqUtility
    {
        public static IEnumerable<T> NotNull<T>(this IEnumerable<T> enumeration) => enumeration.Where(item => item != null);
    }
}
