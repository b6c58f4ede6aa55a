/*
 * Raises an event only when it has subscribers, so raising one with no handlers does nothing.
 */
using System;

namespace Torrimex.Print.PrinterApi.Extensions
{
    public static class EventHandlerExtensions
    {
        public static void Raise<T>(this EventHandler<T> handler, object sender, T args) where T : System.EventArgs
        {
            handler?.Invoke(sender, args);
        }
    }
}
