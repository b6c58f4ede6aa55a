/*
 * A lock-protected list used as a queue that readers peek at without removing anything. PeekData
 * waits until an item exists. Items leave only through RemoveFirst or Remove, often after being
 * found with GetItem. Every member locks on the list itself, and Add pulses that same monitor to
 * wake one waiting reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Torrimex.Print.PrinterApi.Printers
{
    public class PBlockingQueue<T>
    {
        private List<T> q = new List<T>();

        public void Add(T item)
        {
            lock (q)
            {
                q.Add(item);

                // The count is always above zero after Add. Pulse wakes one thread blocked in
                // Monitor.Wait on this list.
                if (q.Count > 0)
                    Monitor.Pulse(q);
            }
        }

        public T PeekData()
        {
            lock (q)
            {
                while (q.Count == 0)
                {
                    // Wait releases the lock while blocked and takes it back before the loop
                    // rechecks the count.
                    Monitor.Wait(q);
                }

                var i = q.FirstOrDefault();
                return i;
            }
        }

        public T PeekData(CancellationToken cancellationToken)
        {
            lock (q)
            {
                while (q.Count == 0 && !cancellationToken.IsCancellationRequested)
                {
                    // The 100 ms timeout makes the loop check cancellation at least that often. If
                    // it is cancelled while the list is empty, the method returns default(T),
                    // which is null for reference types.
                    Monitor.Wait(q, 100);
                }
                var i = q.FirstOrDefault();
                return i;
            }
        }

        public void RemoveFirst()
        {
            lock (q)
            {
                // Calling this on an empty list does nothing.
                if (q.Count > 0)
                {
                    q.RemoveAt(0);
                }
            }
        }

        public void Remove(T item)
        {
            lock (q)
            {
                q.Remove(item);
            }
        }

        public T GetItem(Func<T, bool> query)
        {
            lock (q)
            {
                var i = q.FirstOrDefault(query);
                return i;
            }
        }

        public int Count()
        {
            lock (q)
            {
                return q.Count;
            }
        }
    }
}
