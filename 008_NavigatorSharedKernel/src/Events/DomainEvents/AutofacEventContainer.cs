/*
 * Routes each domain event to an EventDispatcher for the event's OrganisationId, creating that
 * dispatcher the first time the organisation appears. Dispatchers are kept in a concurrent
 * dictionary, and nothing here removes them, so each organisation keeps one queue for as long as
 * this container lives. A lookup first reads the dictionary without locking. On a miss it takes a
 * static lock and reads again before creating, so only one dispatcher is made per organisation.
 */
using System;
using System.Collections.Concurrent;
using Autofac;
using System.Threading.Tasks;
using System.Threading;
using Autofac.Core;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.Interfaces;
using Melvetor.Squid.Lite.Threading;

namespace Navigator.SharedKernel.Events.DomainEvents
{
    public class AutofacEventContainer : IEventDispatcher
    {
        /// <summary>
        /// This lock is static, so every instance shares it, and dispatcher creation in any
        /// instance waits on creation in the others.
        /// </summary>
        private static ThreadLocker _dictionaryLock = new ThreadLocker();

        private readonly IContainer _container;
        private readonly ConcurrentDictionary<Guid, EventDispatcher> _domainEventQueues = new ConcurrentDictionary<Guid, EventDispatcher>();
        private Task _dispatcherThread;
        private CancellationTokenSource _cts;
        private SemaphoreSlim _syncroniser = new SemaphoreSlim(1, 1);
        private readonly ILogger _logger;

        public AutofacEventContainer(IContainer container)
        {
            _container = container;

            // The logger is resolved once, so an ILogger registration must exist before this
            // constructor runs.
            _logger = _container.Resolve<ILogger>();
        }

        /// <summary>
        /// Returns a task that has already completed with true as soon as the event is queued.
        /// Handlers run later on the dispatcher's own task, so the result says nothing about
        /// whether they succeeded. A null event is ignored.
        /// </summary>
        public Task<bool> Dispatch<TEvent>(TEvent eventToDispatch) where TEvent : IDomainEvent
        {
            if (eventToDispatch == null)
            {
                return Task.FromResult(true);
            }

            EventDispatcher dispatcher = GetEventDispatcher(eventToDispatch.OrganisationId);

            dispatcher.Dispatch(eventToDispatch);

            return Task.FromResult(true);
        }

        private EventDispatcher GetEventDispatcher(Guid organisationId)
        {
            EventDispatcher queue;
            if (!_domainEventQueues.TryGetValue(organisationId, out queue))
            {
                _dictionaryLock.GetLock();

                try
                {
                    // The second read under the lock stops two callers that missed together from
                    // each creating a dispatcher; the later caller finds the first one's entry.
                    if (!_domainEventQueues.TryGetValue(organisationId, out queue))
                    {
                        _logger.Log($"Creating EventDispatcher for Organisation '{organisationId}'", LogErrorLevel.Trivial,
                            organisationId);

                        queue = new EventDispatcher(_container);
                        _domainEventQueues.AddOrUpdate(organisationId, queue, (k, v) => queue);
                    }
                }
                finally
                {
                    _dictionaryLock.ReleaseLock();
                }
            }

            return queue;
        }

    }
}
