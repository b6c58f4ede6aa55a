using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class ListExtensions
    {
        /// <summary>
        /// The items with the first of each key kept, in order.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> items, Func<T, TKey> key)
        {
            var seen = new HashSet<TKey>();
            return items.Where(item => seen.Add(key(item)));
        }

        /// <summary>
        /// Removes every item that matches the predicate.
        /// </summary>
        public static void RemoveBy<T>(this ICollection<T> items, Func<T, bool> predicate)
        {
            foreach (var item in items.Where(predicate).ToList())
            {
                items.Remove(item);
            }
        }
    }
}
