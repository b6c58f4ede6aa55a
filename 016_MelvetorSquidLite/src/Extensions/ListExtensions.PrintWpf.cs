using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class ListExtensions
    {
        /// <summary>
        /// Runs the action on each item in order; the returned task has completed when this returns.
        /// </summary>
        public static Task ForEachAsync<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds the items one by one, so an observable collection raises a change for each.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> destination, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                destination.Add(item);
            }
        }
    }
}
