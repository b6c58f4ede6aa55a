using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Melvetor.Squid.Lite.Collections
{
    /// <summary>
    /// Thread-safe list; enumeration walks a copy taken under the lock.
    /// </summary>
    public class ConcurrentList<T> : IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        /// <summary>
        /// Appends the item.
        /// </summary>
        public void Add(T item)
        {
            lock (_items)
            {
                _items.Add(item);
            }
        }

        /// <summary>
        /// Removes the first occurrence of the item; false when it was not held.
        /// </summary>
        public bool Remove(T item)
        {
            lock (_items)
            {
                return _items.Remove(item);
            }
        }

        /// <summary>
        /// Removes every item.
        /// </summary>
        public void Clear()
        {
            lock (_items)
            {
                _items.Clear();
            }
        }

        /// <summary>
        /// Enumerates a copy of the items as they were when enumeration began.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            lock (_items)
            {
                return _items.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
