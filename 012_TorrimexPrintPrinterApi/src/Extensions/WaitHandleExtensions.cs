/*
 * Turns a WaitHandle into a Task by registering a one-time wait on the thread pool. The task
 * completes when the handle is signaled and is cancelled if the timeout passes first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Extensions
{
    public static class WaitHandleExtensions
    {
        public static Task AsTask(this WaitHandle handle)
        {
            return handle.AsTask(Timeout.InfiniteTimeSpan);
        }

        public static Task AsTask(this WaitHandle handle, int timeoutMs)
        {
            // Milliseconds become a TimeSpan, so 1500 gives 1.5 seconds; -1 equals
            // Timeout.InfiniteTimeSpan and waits forever.
            return handle.AsTask(new TimeSpan(0, 0, 0, 0, timeoutMs));
        }

        public static Task AsTask(this WaitHandle handle, TimeSpan timeout)
        {
            var tcs = new TaskCompletionSource<object>();
            var registration = ThreadPool.RegisterWaitForSingleObject(
                handle,
                (state, timedOut) =>
                {
                    var localTcs = (TaskCompletionSource<object>)state;
                    if (timedOut)
                        localTcs.TrySetCanceled();
                    else
                        localTcs.TrySetResult(null);
                },
                tcs,
                timeout,
                true);
            // Once the task has finished, whether signaled or cancelled, the registration is
            // removed so the thread pool stops tracking the handle.
            tcs.Task.ContinueWith((_, state) => ((RegisteredWaitHandle)state).Unregister(null), registration, TaskScheduler.Default);
            return tcs.Task;
        }
    }
}
