/*
 * Checks the static DomainEvents dispatcher against handlers registered in an Autofac container.
 * Wire builds a new container, installs it as the dispatcher together with a TestLogger, and
 * returns both the logger and a RecordingHandler, so each test replaces whatever the previous one
 * left in the static fields. Handling can finish after Raise returns, so tests wait on the
 * handler's Done task with a time limit instead of checking at once. The cases are delivery, a
 * failing handler being logged, order within one organisation, recovery after a failed queue
 * creation, and raising with no dispatcher.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Navigator.SharedKernel;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.Events.DomainEvents;
using Navigator.SharedKernel.Events.NotificationEvents;
using Navigator.SharedKernel.Interfaces;
using Xunit;

namespace SharedKernel.Tests
{
    /// <summary>
    /// DomainEvents is static, so every test that sets its dispatcher lives in this one class.
    /// </summary>
    public class DomainEventTests
    {
        private class RecordingHandler : IHandle<ItemPlaceUpdatedNotificationEvent>
        {
            public ConcurrentQueue<Guid> ItemIds { get; } = new ConcurrentQueue<Guid>();
            /// <summary>
            /// RunContinuationsAsynchronously keeps the waiting test's continuation from running
            /// inside Handle on the dispatcher's thread.
            /// </summary>
            public TaskCompletionSource<IDomainEvent> Done { get; } = new TaskCompletionSource<IDomainEvent>(TaskCreationOptions.RunContinuationsAsynchronously);
            public int Expected { get; set; } = 1;

            public Task Handle(IDomainEvent domainEvent)
            {
                ItemIds.Enqueue(((ItemPlaceUpdatedNotificationEvent)domainEvent).ItemId);
                // With Expected 20, Done completes on the 20th event and carries that event.
                if (ItemIds.Count == Expected)
                {
                    Done.TrySetResult(domainEvent);
                }
                return Task.CompletedTask;
            }
        }

        private class FailingHandler : IHandle<ItemPlaceUpdatedNotificationEvent>
        {
            public Task Handle(IDomainEvent domainEvent) => throw new InvalidOperationException("handler failed");
        }

        private static (TestLogger, RecordingHandler) Wire(bool withFailingHandler = false)
        {
            var logger = new TestLogger();
            var handler = new RecordingHandler();
            var builder = new ContainerBuilder();
            builder.RegisterInstance(logger).As<ILogger>();
            if (withFailingHandler)
            {
                // The failing handler is registered ahead of the recording one, so the recording
                // handler still being reached shows a failure does not stop the handlers after it.
                builder.RegisterType<FailingHandler>().As<IHandle<ItemPlaceUpdatedNotificationEvent>>();
            }
            builder.RegisterInstance(handler).As<IHandle<ItemPlaceUpdatedNotificationEvent>>();
            DomainEvents.Dispatcher = new AutofacEventContainer(builder.Build());
            DomainEvents.Logger = logger;
            return (logger, handler);
        }

        private static ItemPlaceUpdatedNotificationEvent NewEvent(Guid organisationId, Guid itemId) =>
            new ItemPlaceUpdatedNotificationEvent(Guid.NewGuid(), organisationId, null, SourceType.Handheld) { ItemId = itemId };

        [Fact]
        public async Task RaisedEventReachesRegisteredHandler()
        {
            var (_, handler) = Wire();
            var raised = NewEvent(Guid.NewGuid(), Guid.NewGuid());

            // Raise reports true for the dispatch; the handling itself is awaited through Done.
            Assert.True(await DomainEvents.Raise(raised));

            Assert.Same(raised, await handler.Done.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public async Task FailingHandlerIsLoggedAndTheNextStillRuns()
        {
            var (logger, handler) = Wire(withFailingHandler: true);

            await DomainEvents.Raise(NewEvent(Guid.NewGuid(), Guid.NewGuid()));

            await handler.Done.Task.WaitAsync(TimeSpan.FromSeconds(5));
            // Exactly one log entry carries the handler's exception, and its message names the
            // failing handler type.
            var entry = Assert.Single(logger.Entries, e => e.Exception is InvalidOperationException);
            Assert.Contains(nameof(FailingHandler), entry.Message);
        }

        [Fact]
        public async Task EventsOfOneOrganisationAreHandledInOrder()
        {
            var (_, handler) = Wire();
            handler.Expected = 20;
            var organisationId = Guid.NewGuid();
            var itemIds = Enumerable.Range(0, 20).Select(_ => Guid.NewGuid()).ToList();

            // Twenty events of one organisation are raised one after another; the handler must see
            // their item ids in the same order.
            foreach (var itemId in itemIds)
            {
                await DomainEvents.Raise(NewEvent(organisationId, itemId));
            }

            await handler.Done.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(itemIds, handler.ItemIds.ToList());
        }

        [Fact]
        public async Task FailureWhileCreatingAnOrganisationQueueDoesNotBlockLaterEvents()
        {
            var (logger, handler) = Wire();
            logger.FailNext = 1;
            var organisationId = Guid.NewGuid();

            // With the logger set to fail next, the first Raise throws; the second, for the same
            // organisation, must still finish and reach the handler.
            await Assert.ThrowsAsync<InvalidOperationException>(() => DomainEvents.Raise(NewEvent(organisationId, Guid.NewGuid())));
            // Task.Run keeps a blocked Raise off the test's own flow, so WhenAny can time it out
            // after 5 seconds.
            var raise = Task.Run(() => DomainEvents.Raise(NewEvent(organisationId, Guid.NewGuid())));

            Assert.Same(raise, await Task.WhenAny(raise, Task.Delay(TimeSpan.FromSeconds(5))));
            await handler.Done.Task.WaitAsync(TimeSpan.FromSeconds(5));
        }

        [Fact]
        public async Task RaiseWithoutDispatcherLogsAndRethrows()
        {
            var logger = new TestLogger();
            DomainEvents.Dispatcher = null;
            DomainEvents.Logger = logger;

            // With no dispatcher Raise throws NullReferenceException, and that same exception is
            // logged once before being rethrown.
            await Assert.ThrowsAsync<NullReferenceException>(() => DomainEvents.Raise(NewEvent(Guid.NewGuid(), Guid.NewGuid())));

            Assert.IsType<NullReferenceException>(Assert.Single(logger.Entries).Exception);
        }
    }
}
