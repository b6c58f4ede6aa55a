/*
 * Removes every item that matches the predicate and returns how many went, copying the matches to
 * a list first so the collection is not changed while it is being enumerated.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Torrimex.Print.Wpf.WpfHelpers
{
    public static class ExtensionMethods
    {
        /// <returns>number of items removed</returns>
        public static int Remove<T>(this ObservableCollection<T> coll, Func<T, bool> condition)
        {
            var removable = coll.Where(condition).ToList();
            foreach (var t in removable)
            {
                coll.Remove(t);
            }

            return removable.Count;
        }
    }
}
