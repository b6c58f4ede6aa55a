using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Navigator.SharedKernel.Interfaces;

namespace Navigator.SharedKernel
{
    public static class DomainEvents
    {
        /// <summary>
        /// Callbacks are per thread, so one registered on one thread is not seen by another.
        /// </summary>
        [ThreadStatic] //so that each thread has its own callbacks
        private static List<Delegate> actions;

        /// <summary>
        /// Must be set before Raise; a null Dispatcher throws, gets logged and is rethrown.
        /// </summary>
        public static IEventDispatcher Dispatcher { get; set; }

        public static ILogger Logger { get; set; }

        //Register a callback for the given domain event
        public static void Register<T>(Action<T> callback) where T : IDomainEvent
        {
            if (actions == null)
                actions = new List<Delegate>();

            // Callbacks are collected but Raise does not call them; only the dispatcher gets the
            // event.
            actions.Add(callback);
        }


        //Hand the event to the dispatcher, logging and rethrowing any failure
        public static async Task<bool> Raise<T>(T args) where T : IDomainEvent
        {
            try
            {
                return await Dispatcher.Dispatch(args);
            }
            catch(Exception ex)
            {
                // Logger is optional, but the exception is rethrown either way.
                Logger?.Log(ex, args?.OrganisationId);
                throw;
            }
        }
    }
}
