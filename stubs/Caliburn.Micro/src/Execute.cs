// Stand-in for Caliburn.Micro 3.x (WPF), which is not served: only what Torrimex Print calls.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Runs actions on the UI thread: the dispatcher of the running Application, or inline where
    /// there is none or the caller is already on it.
    /// </summary>
    public static class Execute
    {
        private static Dispatcher UiDispatcher => Application.Current?.Dispatcher;

        /// <summary>
        /// True when no Application runs (a designer or a test host).
        /// </summary>
        public static bool InDesignMode => Application.Current == null;

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        public static void OnUIThread(this Action action)
        {
            var dispatcher = UiDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Queues the action on the UI thread without waiting.
        /// </summary>
        public static void BeginOnUIThread(this Action action)
        {
            var dispatcher = UiDispatcher;
            if (dispatcher == null)
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Runs the action on the UI thread; the task ends when it has run.
        /// </summary>
        public static Task OnUIThreadAsync(this Action action)
        {
            var dispatcher = UiDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
                return Task.FromResult(true);
            }
            return dispatcher.InvokeAsync(action).Task;
        }
    }
}
