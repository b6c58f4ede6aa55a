using System.Collections.Generic;
using System.Linq;

namespace Melvetor.Squid.Lite.Extensions
{
    /// <summary>
    /// Helpers for lists.
    /// </summary>
    public static partial class ListExtensions
    {
        /// <summary>
        /// Splits the items into consecutive chunks of at most size items, in order; a size below 1
        /// gives one chunk holding every item.
        /// </summary>
        public static IEnumerable<List<T>> SplitList<T>(this IEnumerable<T> items, int size)
        {
            var list = items.ToList();
            if (size < 1)
            {
                size = list.Count == 0 ? 1 : list.Count;
            }

            for (var i = 0; i < list.Count; i += size)
            {
                yield return list.GetRange(i, System.Math.Min(size, list.Count - i));
            }
        }
    }
}
