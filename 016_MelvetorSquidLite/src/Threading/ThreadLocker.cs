using System.Threading;
using System.Threading.Tasks;

namespace Melvetor.Squid.Lite.Threading
{
    /// <summary>
    /// A lock one caller holds at a time (a one-slot semaphore), usable from sync and async code.
    /// </summary>
    public class ThreadLocker
    {
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Blocks until the lock is free, then takes it.
        /// </summary>
        public void Wait()
        {
            _semaphore.Wait();
        }

        /// <summary>
        /// Completes when the lock is free and taken.
        /// </summary>
        public Task WaitAsync()
        {
            return _semaphore.WaitAsync();
        }

        /// <summary>
        /// Frees the lock for the next caller.
        /// </summary>
        public void Release()
        {
            _semaphore.Release();
        }

        /// <summary>
        /// Same as Wait.
        /// </summary>
        public void GetLock()
        {
            Wait();
        }

        /// <summary>
        /// Same as Release.
        /// </summary>
        public void ReleaseLock()
        {
            Release();
        }
    }
}
