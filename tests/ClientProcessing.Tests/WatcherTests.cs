/*
 * Tests of the order and inventory background watchers against the shared server fixture. Some
 * tests let the watcher complete a server background task by polling. Others set a one-minute poll
 * interval so that only the system event messages the test pushes by hand can complete a watched
 * task. Results come back through events, and each test waits on them with a ten-second bound. The
 * order tests create a fresh transfer order, copying its places from the seeded order PO-1001.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Logging.Contract;
using Navigator.SharedKernel.Events;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Inventory;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Orders;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Client.Service.Inventory;
using Torrimex.Client.Service.Order;
using Xunit;
using SystemEventType = Navigator.SharedKernel.Enums.SystemEventType;

namespace ClientProcessing.Tests
{
    [Collection("server")]
    public class WatcherTests
    {
        /// <summary>
        /// Bounds every wait on a watcher event, so a lost event fails the test after ten seconds
        /// instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly ServerFixture _fixture;

        public WatcherTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Sets both the initial and the fast poll interval to pollMs. The 50 ms default lets
        /// polling tests finish quickly, while the 60000 ms used below keeps the watcher from
        /// polling within a test, so only pushed messages can complete a task.
        /// </summary>
        private OrderBackgroundWatcher OrderWatcher(int pollMs = 50) => new OrderBackgroundWatcher(_fixture.Get<ILogService>(), _fixture.Get<IBackgroundTaskRepo>(),
            _fixture.Get<IOrderRepo>(), new DefaultOrderBackgroundWatcherConfig { InitialPollTimeMs = pollMs, FastPollTimeMs = pollMs });

        private InventoryBackgroundWatcher InventoryWatcher(int pollMs = 50) => new InventoryBackgroundWatcher(_fixture.Get<ILogService>(), _fixture.Get<IBackgroundTaskRepo>(),
            _fixture.Get<IInventoryRepo>(), new DefaultInventoryBackgroundWatcherConfig { InitialPollTimeMs = pollMs, FastPollTimeMs = pollMs });

        private async Task<OrderDetailDto> NewOrderAsync()
        {
            var orders = _fixture.Get<IOrderRepo>();
            // The new transfer takes its from and to places from the seeded order PO-1001. Each
            // call gets a new customer order number built from a Guid.
            var seeded = (await orders.QueryOrders(QueryBuilder<OrderSummaryDto>.NewQuery(o => o.CustomerOrderNumber, "PO-1001").Build())).First();
            return await orders.CreateOrder(new AddOrderDto { CustomerOrderNumber = "TR-" + Guid.NewGuid().ToString("N"), OrderType = OrderType.Transfer, FromPlaceId = seeded.FromPlaceId, ToPlaceId = seeded.ToPlaceId });
        }

        /// <summary>
        /// The order is allocated on the server; the watcher polls the background task the server
        /// named, sees it complete and hands back the reloaded order.
        /// </summary>
        [Fact]
        public async Task OrderWatcherSeesBackgroundTaskComplete()
        {
            var order = await NewOrderAsync();
            // Allocate names the server background task the watcher must follow; the test reads
            // BackgroundTaskId.Value, so it expects one to be set.
            var result = await _fixture.Get<IOrderRepo>().Allocate(new ProcessOrderDto(order.Id));
            var watcher = OrderWatcher();
            var completed = new TaskCompletionSource<OrderBackgroundTasksCompleteEventArgs>();
            watcher.BackgroundTasksComplete += (s, e) => completed.TrySetResult(e);

            watcher.WatchOrderBackgroundTasks(new List<OrderBackgroundRecord> { new OrderBackgroundRecord(order.Id, new List<Guid> { result.BackgroundTaskId.Value }) });

            var done = await completed.Task.WaitAsync(Wait);
            // The event carries the order as reloaded once the task completed, so its state shows
            // the allocation.
            Assert.Equal(OrderStateType.Allocated, done.Orders.Single().OrderDto.OrderState);
        }

        /// <summary>
        /// A pushed result for a watched task completes the group (its own handler takes it, not
        /// the watcher-wide event); one for no watched task is raised as unexpected; other event
        /// types are ignored. Messages queued while queueing is on wait for StopMessageQueueing.
        /// </summary>
        [Fact]
        public async Task OrderWatcherTakesPushedResults()
        {
            var watcher = OrderWatcher(60000);
            var taskId = Guid.NewGuid();
            var order = new OrderDetailDto { Id = Guid.NewGuid(), CustomerOrderNumber = "PUSHED" };
            // Every call returns its own group, and the handlers below are attached before any
            // message is sent.
            var group = watcher.WatchOrderBackgroundTasks(new List<OrderBackgroundRecord> { new OrderBackgroundRecord(order.Id, new List<Guid> { taskId }) });
            var groupDone = new TaskCompletionSource<OrderBackgroundTasksCompleteEventArgs>();
            var unexpected = new TaskCompletionSource<UnexpectedOrderMessageEventArgs>();
            var watcherWide = 0;
            group.BackgroundTaskComplete += (s, e) => groupDone.TrySetResult(e);
            watcher.BackgroundTasksComplete += (s, e) => watcherWide++;
            watcher.UnexpectedOrderMessage += (s, e) => unexpected.TrySetResult(e);

            // From here until StopMessageQueueing, incoming messages are held rather than handled,
            // which the assertion after the delay checks.
            watcher.StartMessageQueueing();
            // An inventory-complete event is not an order result, so it is ignored even though it
            // names the watched task.
            watcher.OnOrderEventMessage(new SystemEventMessage(Guid.Empty, SystemEventType.BROADCAST_BACKGROUND_TASK_INVENTORY_COMPLETE, taskId, order));
            watcher.OnOrderEventMessage(new SystemEventMessage(Guid.Empty, SystemEventType.GenerateOrderResult, taskId, order));
            // This result names a task nobody watches, so it should come back through
            // UnexpectedOrderMessage.
            watcher.OnOrderEventMessage(new SystemEventMessage(Guid.Empty, SystemEventType.GenerateOrderResult, Guid.NewGuid(), new OrderDetailDto { CustomerOrderNumber = "OTHER" }));
            // The 200 ms delay gives a message that was handled in error time to show up before
            // the assertion.
            await Task.Delay(200);
            Assert.False(groupDone.Task.IsCompleted);

            watcher.StopMessageQueueing();
            Assert.Equal("PUSHED", (await groupDone.Task.WaitAsync(Wait)).Orders.Single().OrderDto.CustomerOrderNumber);
            Assert.Equal("OTHER", (await unexpected.Task.WaitAsync(Wait)).OrderDto.CustomerOrderNumber);
            // The watcher-wide handler never ran, because the group's own handler took the result.
            Assert.Equal(0, watcherWide);
            // An empty record list yields no group at all.
            Assert.Null(watcher.WatchOrderBackgroundTasks(new List<OrderBackgroundRecord>()));
        }

        /// <summary>
        /// An inventory task completes by polling (the inventory is reloaded from the server) or
        /// by a pushed message carrying the inventory; a pushed one nobody watched is still raised.
        /// </summary>
        [Fact]
        public async Task InventoryWatcherCompletesByPollOrMessage()
        {
            var order = await NewOrderAsync();
            var taskId = (await _fixture.Get<IOrderRepo>().Allocate(new ProcessOrderDto(order.Id))).BackgroundTaskId.Value;
            var polled = InventoryWatcher();
            var polledDone = new TaskCompletionSource<InventoryBackgroundTasksCompleteEventArgs>();
            polled.BackgroundTasksComplete += (s, e) => polledDone.TrySetResult(e);
            // This watcher polls the server for the real allocation task and reports it with the
            // reloaded inventory.
            polled.WatchBackgroundTask(Guid.NewGuid(), taskId);
            Assert.Equal(taskId, (await polledDone.Task.WaitAsync(Wait)).Inventory.BackgroundTaskId);

            var pushed = InventoryWatcher(60000);
            var results = new List<InventoryBackgroundTasksCompleteEventArgs>();
            // The list is locked because the event may be raised off the test thread.
            pushed.BackgroundTasksComplete += (s, e) => { lock (results) { results.Add(e); } };
            var watchedTask = Guid.NewGuid();
            pushed.WatchBackgroundTask(Guid.NewGuid(), watchedTask);
            pushed.OnSystemEventMessage(new SystemEventMessage(Guid.Empty, SystemEventType.BROADCAST_BACKGROUND_TASK_INVENTORY_COMPLETE, watchedTask, new InventoryDetailDto { Id = Guid.NewGuid() }));
            // The result for the watched task is awaited first, so the count of two below can only
            // come from the unwatched message.
            Assert.True(await Eventually.TrueAsync(() => Task.FromResult(results.Count == 1)));
            pushed.OnSystemEventMessage(new SystemEventMessage(Guid.Empty, SystemEventType.BROADCAST_BACKGROUND_TASK_INVENTORY_COMPLETE, Guid.NewGuid(), new InventoryDetailDto { Id = Guid.NewGuid() }));

            Assert.True(await Eventually.TrueAsync(() => Task.FromResult(results.Count == 2)));
            Assert.Contains(results, r => r.Inventory.BackgroundTaskId == watchedTask && r.Inventory.InventoryDetailDto != null);
            // The result for the unwatched task still arrives, but with Guid.Empty as its
            // BackgroundTaskId rather than the pushed id.
            Assert.Contains(results, r => r.Inventory.BackgroundTaskId == Guid.Empty);
        }
    }
}
