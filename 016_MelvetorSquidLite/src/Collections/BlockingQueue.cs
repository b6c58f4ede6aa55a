using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Melvetor.Squid.Lite.Collections
{
    /// <summary>
    /// List-backed queue guarded by a lock on the list. Peeking does not remove items, so callers
    /// remove items explicitly.
    /// </summary>
    public class BlockingQueue<T>
    {
        private readonly List<T> _queue = new List<T>();

        /// <summary>
        /// Appends the item and wakes one waiting peeker.
        /// </summary>
        public void Add(T item)
        {
            lock (_queue)
            {
                _queue.Add(item);
                Monitor.Pulse(_queue);
            }
        }

        /// <summary>
        /// Waits, checking the token every waitMs, until an item is queued and returns the first
        /// without removing it; returns default(T) once cancellation is requested on an empty queue.
        /// </summary>
        public T PeekData(CancellationToken cancellationToken, int waitMs)
        {
            lock (_queue)
            {
                while (_queue.Count == 0 && !cancellationToken.IsCancellationRequested)
                {
                    Monitor.Wait(_queue, waitMs);
                }

                return _queue.FirstOrDefault();
            }
        }

        /// <summary>
        /// Removes the item if it is queued.
        /// </summary>
        public void Remove(T item)
        {
            lock (_queue)
            {
                _queue.Remove(item);
            }
        }

        /// <summary>
        /// The number of queued items.
        /// </summary>
        public int Count()
        {
            lock (_queue)
            {
                return _queue.Count;
            }
        }
    }
}
