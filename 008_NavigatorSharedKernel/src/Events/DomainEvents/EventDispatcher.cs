/*
 * Queues one organisation's domain events and drains them on a background task. That task resolves
 * every IHandle<T> registered for each event's runtime type and awaits them in turn. Dispatch adds
 * the event and then makes sure a drain task is running. When the queue empties, the task clears
 * its reference under the ThreadLocker and starts a fresh one if events arrived meanwhile. The
 * reference is only set while it is null, so one task at a time takes from the queue and events
 * are handled in FIFO order.
 */
using Autofac;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.Interfaces;
using Melvetor.Squid.Lite.Threading;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Navigator.SharedKernel.Events.DomainEvents
{
    public class EventDispatcher
    {

        private readonly IContainer _container;
        /// <summary>
        /// A BlockingCollection created without arguments wraps a ConcurrentQueue, so events come
        /// out in the order Dispatch added them.
        /// </summary>
        private readonly BlockingCollection<IDomainEvent> _domainEventQueue = new BlockingCollection<IDomainEvent>();
        private Task _dispatcherThread;
        private CancellationTokenSource _cts;
        private ThreadLocker _syncroniser = new ThreadLocker();
        private readonly ILogger _logger;

        public EventDispatcher(IContainer container)
        {
            _container = container;

            _logger = _container.Resolve<ILogger>();
        }

        public bool Dispatch<TEvent>(TEvent eventToDispatch) where TEvent : IDomainEvent
        {
            if (eventToDispatch == null)
            {
                return true;
            }
            
            // The event is added before the kick, so either the task started now or one already
            // running will take it.
            _domainEventQueue.Add(eventToDispatch);

            KickDispatcher();

            return true;
        }

        private void KickDispatcher()
        {
            _syncroniser.Wait();

            try
            {
                // A new task starts only when none is recorded; a task that is already running
                // takes the new event on its next TryTake.
                if (_dispatcherThread == null)
                {
                    _cts = new CancellationTokenSource();
                    _dispatcherThread = Task.Run(ContinuouslyDispatchEvents, _cts.Token);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _syncroniser.Release();
            }
        }

        private async Task ContinuouslyDispatchEvents()
        {
            try
            {
                // Ends once the queue is empty, so no thread stays blocked while waiting; the next
                // Dispatch starts a new task.
                IDomainEvent eventToDispatch;
                // A zero timeout makes TryTake return false at once on an empty queue rather than
                // waiting for an item.
                while (_domainEventQueue.TryTake(out eventToDispatch, 0, _cts.Token))
                {
                    // Each event gets its own lifetime scope, so the handlers and their scoped
                    // dependencies are disposed after that event.
                    using (var scope = _container.BeginLifetimeScope())
                    {
                        try
                        {
                            var eventType = eventToDispatch.GetType();

                            var closedType = typeof(IHandle<>).MakeGenericType(eventType);

                            var enumerableType = typeof(System.Collections.Generic.IEnumerable<>).MakeGenericType(closedType);
                            // This resolves IEnumerable<IHandle<T>> for the exact runtime type.
                            // For example, an ItemPlaceUpdatedNotificationEvent gets
                            // IEnumerable<IHandle<ItemPlaceUpdatedNotificationEvent>>. Autofac
                            // gives an empty sequence when nothing is registered, so a null here
                            // comes from the as-cast failing.
                            var handlers = scope.Resolve(enumerableType) as System.Collections.Generic.IEnumerable<IHandle>;

                            if (handlers != null)
                            {
                                foreach (var handler in handlers)
                                {
                                    try
                                    {
                                        // Handlers are awaited one at a time, so a slow handler
                                        // delays both the later handlers and later events. A
                                        // handler that throws is logged, and the rest still run.
                                        await handler.Handle(eventToDispatch);
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.Log($"Error handling '{eventType.Name}' event in '{handler.GetType().Name}' in EventDispatcher('{eventToDispatch.OrganisationId}')", ex, eventToDispatch?.OrganisationId);
                                    }
                                }
                            }
                            else
                            {
                                _logger.Log($"No handlers of type '{closedType.Name}' resolved to handle '{eventType.Name}' event in EventDispatcher('{eventToDispatch.OrganisationId}')", LogErrorLevel.ShowStopper, eventToDispatch?.OrganisationId);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Catches resolution failures, such as a dependency that cannot be
                            // built, so one bad event does not end the loop.
                            _logger.Log(ex, eventToDispatch?.OrganisationId);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _syncroniser.Wait();
                // The reference is cleared under the same lock KickDispatcher uses, so a
                // concurrent Dispatch either sees this task still recorded or sees null and starts
                // another.
                _dispatcherThread = null;
                _syncroniser.Release();

                // Events added while this task was finishing are picked up by a new one.
                if (_domainEventQueue.Count > 0)
                {
                    KickDispatcher();
                }
            }
        }

    }
}
