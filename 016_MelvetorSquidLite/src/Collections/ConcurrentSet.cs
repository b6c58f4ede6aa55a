using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Melvetor.Squid.Lite.Collections
{
    /// <summary>
    /// Thread-safe set of unique items; enumeration walks a live view of the items.
    /// </summary>
    public class ConcurrentSet<T> : IEnumerable<T>
    {
        private readonly ConcurrentDictionary<T, byte> _items = new ConcurrentDictionary<T, byte>();

        /// <summary>
        /// An empty set.
        /// </summary>
        public ConcurrentSet()
        {
        }

        /// <summary>
        /// A set of the given items, duplicates dropped; null gives an empty set.
        /// </summary>
        public ConcurrentSet(IEnumerable<T> items)
        {
            AddRangeUnique(items);
        }

        /// <summary>
        /// The number of items.
        /// </summary>
        public int Count => _items.Count;

        /// <summary>
        /// Adds the item unless it is already held.
        /// </summary>
        public void Add(T item)
        {
            _items.TryAdd(item, 0);
        }

        /// <summary>
        /// Adds the item; false when it was already held.
        /// </summary>
        public bool AddUnique(T item)
        {
            return _items.TryAdd(item, 0);
        }

        /// <summary>
        /// Adds each item not already held; null adds nothing.
        /// </summary>
        public void AddRangeUnique(IEnumerable<T> items)
        {
            foreach (var item in items ?? Enumerable.Empty<T>())
            {
                _items.TryAdd(item, 0);
            }
        }

        /// <summary>
        /// Removes the item; false when it was not held.
        /// </summary>
        public bool Remove(T item)
        {
            return _items.TryRemove(item, out _);
        }

        /// <summary>
        /// True when the item is held.
        /// </summary>
        public bool Contains(T item)
        {
            return _items.ContainsKey(item);
        }

        /// <summary>
        /// Removes every item.
        /// </summary>
        public void Clear()
        {
            _items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (var pair in _items)
            {
                yield return pair.Key;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
