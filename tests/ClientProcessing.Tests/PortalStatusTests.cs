/*
 * Integration tests of the portal status service and the cluster repo against the shared server.
 * The status tests build a portal with one device and one sensor, feed it device and sensor
 * changes, and read back through SentAsync what the server stored. They check that quick changes
 * are merged into one send, that nothing goes out while offline, and that steady changes are still
 * sent once the longest wait has passed. The cluster test sends tag reads that move an item, then
 * checks that a read made offline is kept in a SQLite cache and sent by a later flush.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Logging.Contract;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Cache;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Portals;
using Torrimex.Client.Model.Dto.Portals.Clusters;
using Torrimex.Client.Model.Dto.Tags;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Client.Processors.Encoding;
using Torrimex.Client.Service;
using Xunit;

namespace ClientProcessing.Tests
{
    [Collection("server")]
    public class PortalStatusTests
    {
        private readonly ServerFixture _fixture;

        public PortalStatusTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Each portal gets a new id and one device holding one sensor with the given id; the
        /// portal's name carries the first six hex digits of that sensor id.
        /// </summary>
        private static PortalDetailedDetailDto Portal(Guid sensorId) => new PortalDetailedDetailDto
        {
            Id = Guid.NewGuid(),
            Name = "Dock door " + sensorId.ToString("N").Substring(0, 6),
            PortalDevices = { new DeviceDetailDto { Id = Guid.NewGuid(), Name = "Reader", Sensors = { new ReadSensorDto { Id = sensorId, Name = "Beam" } } } },
        };

        /// <summary>
        /// The sensor status of each status the server holds for the portal.
        /// </summary>
        private async Task<string[]> SentAsync(Guid portalId) =>
            (await _fixture.ServerItemsAsync("Api/Portals", "PortalStatuses")).Where(s => (string)s["PortalId"] == portalId.ToString())
                .Select(s => s["DeviceStatuses"][0]["SensorStatuses"][0]["Status"].ToString()).ToArray();

        /// <summary>
        /// A reader coming up and three sensor changes in quick succession reach the server as one
        /// status, sent once things are quiet, carrying the last change; the listeners hear of it
        /// once.
        /// </summary>
        [Fact]
        public async Task PortalStatusChangesReachServerDebounced()
        {
            var sensorId = Guid.NewGuid();
            var portal = Portal(sensorId);
            var service = _fixture.Get<IPortalStatusService>();
            var notified = 0;
            // Counts how often the service tells its listeners of a status change; the merged send
            // should raise this once.
            service.PortalStatusUpdatedEvent += (s, e) => notified++;
            Assert.True(service.InitialiseDashboard(portal));

            Assert.True(service.UpdateDeviceStatus(portal.PortalDevices[0].Id, DeviceState.Operating));
            Assert.True(service.UpdateSensorStatus(sensorId, GpioStatus.Active));
            Assert.True(service.UpdateSensorStatus(sensorId, GpioStatus.Inactive));
            Assert.True(service.UpdateSensorStatus(sensorId, GpioStatus.Active));
            // Setting the sensor to the state it already has is not a change, so the update
            // returns false.
            Assert.False(service.UpdateSensorStatus(sensorId, GpioStatus.Active));
            // Nothing has reached the server straight after the changes.
            Assert.Empty(await SentAsync(portal.Id));

            Assert.True(await Eventually.TrueAsync(async () => (await SentAsync(portal.Id)).Length > 0));
            // The extra wait gives a second, unwanted send time to show up before the
            // single-status check.
            await Task.Delay(500);
            var sent = await SentAsync(portal.Id);
            Assert.Single(sent);
            // The stored status may read as the enum's number or as its name, so both are
            // accepted.
            Assert.Contains(sent[0], new[] { "1", "Active" });
            Assert.Equal(1, notified);
            Assert.Equal(PortalOperationStatus.Ok, service.GetPortalStatus().Status);
        }

        /// <summary>
        /// While offline nothing is sent and the portal reads NotConnected; coming back online
        /// sends the status held back.
        /// </summary>
        [Fact]
        public async Task PortalStatusWaitsWhileOffline()
        {
            // A new container gives this test its own connectivity and status services, so taking
            // them offline does not touch the shared fixture's services.
            using (var container = await _fixture.NewContainerAsync())
            {
                await container.Resolve<IAuthorizationService>().UserLogin("admin", ServerFixture.Password);
                var connectivity = container.Resolve<ITorrimexOnlineConnectivityService>();
                var sensorId = Guid.NewGuid();
                var portal = Portal(sensorId);
                var service = container.Resolve<IPortalStatusService>();
                service.InitialiseDashboard(portal);

                connectivity.TakeOffline();
                service.UpdateSensorStatus(sensorId, GpioStatus.Active);
                // The wait gives a send time to happen, yet none may while offline.
                await Task.Delay(800);
                Assert.Empty(await SentAsync(portal.Id));
                Assert.Equal(PortalOperationStatus.NotConnected, service.GetPortalStatus().Status);

                connectivity.TakeOnline();
                // Going back online sends the one status held back, and only that one.
                Assert.True(await Eventually.TrueAsync(async () => (await SentAsync(portal.Id)).Length == 1));
                Assert.NotEqual(PortalOperationStatus.NotConnected, service.GetPortalStatus().Status);
            }
        }
    
        /// <summary>
        /// Changes that never stop still go out once the longest wait has passed since the first.
        /// </summary>
        [Fact]
        public async Task SteadyChangesAreSentWithinMaxWait()
        {
            // Each change waits for 300 ms of quiet before sending, but never more than 700 ms
            // after the first change.
            var config = new DefaultPortalStatusServiceConfig { TimeDelayBeforeUpdateMs = 300, MaxTimeToWaitBeforeUpdatingMs = 700, SendSensorStatusChange = true };
            // The config is registered into this new container only, so the fixture's own service
            // keeps its settings.
            using (var container = await _fixture.NewContainerAsync(b => b.RegisterInstance(config).As<IPortalStatusServiceConfig>()))
            {
                await container.Resolve<IAuthorizationService>().UserLogin("admin", ServerFixture.Password);
                var sensorId = Guid.NewGuid();
                var portal = Portal(sensorId);
                var service = container.Resolve<IPortalStatusService>();
                service.InitialiseDashboard(portal);

                // The changes go on until the server holds a status (or 5 s pass), so it can only
                // have come from the longest wait.
                var started = DateTime.UtcNow;
                var sent = new string[0];
                for (var i = 0; sent.Length == 0 && DateTime.UtcNow - started < TimeSpan.FromSeconds(5); i++)
                {
                    // Alternating the two states makes every update a true change, since setting
                    // the same state again is not one.
                    service.UpdateSensorStatus(sensorId, i % 2 == 0 ? GpioStatus.Active : GpioStatus.Inactive);
                    await Task.Delay(100);
                    sent = await SentAsync(portal.Id);
                }

                Assert.NotEmpty(sent);
            }
        }

        /// <summary>
        /// A cluster of tag reads reaches the server, which moves the tagged item; while offline
        /// a cluster waits in the caller's cache and a flush sends it once back online.
        /// </summary>
        [Fact]
        public async Task ClusterReadingsReachServerOrWaitInCache()
        {
            // A new file in the temp folder on every run, so the cache starts empty.
            var cacheFile = Path.Combine(Path.GetTempPath(), "clusters-" + Guid.NewGuid().ToString("N") + ".db");
            // The cache is one instance for the container, so the clusters that ProcessCluster
            // caches are the ones FlushCache later reads.
            using (var container = await _fixture.NewContainerAsync(b => b.Register(c => new SqliteCacheService<CachedCluster, ClusterDto>(
                c.Resolve<ISerialiserService>(), new CacheConfig { OfflineCacheLocation = cacheFile }, c.Resolve<ILogService>())).As<ICache<ClusterDto>>().SingleInstance()))
            {
                await container.Resolve<IAuthorizationService>().UserLogin("admin", ServerFixture.Password);
                var seeded = (await container.Resolve<IOrderRepo>().QueryOrders(QueryBuilder<OrderSummaryDto>.NewQuery(o => o.CustomerOrderNumber, "PO-1001").Build())).First();
                var sku = (await container.Resolve<ISkuRepo>().QuerySkus()).First();
                // A random serial gives a tag the server has not seen in earlier runs.
                var tag = SgtinGenerator.GenerateSgtin96PosTag(sku.CompanyPrefix, sku.ItemReference, new Random().Next(1, int.MaxValue));
                // The item starts at the seeded order's from place, so a cluster naming the to
                // place as PlaceInId moves it.
                var item = await container.Resolve<IItemRepo>().CreateItem(new AddItemDto { Name = "Boxed", SkuId = sku.Id, PlaceId = seeded.FromPlaceId.Value, Quantity = 1, ItemTagList = new List<WriteTagDto> { new WriteTagDto { TagNumber = tag } } });
                // Builds a new cluster of the one tag each time it is called.
                ClusterDto Cluster() => new ClusterDto { PlaceInId = seeded.ToPlaceId, Tags = { new ClusterTagDto { TagNumber = tag } } };
                var clusters = container.Resolve<IClusterRepo>();

                var sent = await clusters.ProcessCluster(Cluster());
                Assert.True(sent.Uploaded);
                Assert.Equal(1, sent.Data.MovedItemsCount);
                // The server now holds the to place as the item's place.
                Assert.Equal(seeded.ToPlaceId, (await container.Resolve<IItemRepo>().GetItemDetail(item.Id)).PlaceId);

                var connectivity = container.Resolve<ITorrimexOnlineConnectivityService>();
                connectivity.TakeOffline();
                // While offline, the cluster is cached instead of uploaded.
                var held = await clusters.ProcessCluster(Cluster());
                Assert.True(held.Cached);
                Assert.False(held.Uploaded);

                connectivity.TakeOnline();
                // The flush sends the one cached cluster; the second flush finds nothing, so sent
                // clusters leave the cache.
                var flushed = await clusters.FlushCache();
                Assert.True(flushed.Single().Uploaded);
                Assert.Equal(1, flushed.Single().Data.ItemTagCount);
                Assert.Empty(await clusters.FlushCache());
            }
        }

        /// <summary>
        /// The caller's cache row for clusters.
        /// </summary>
        public class CachedCluster : SqliteCacheEntity
        {
        }

        /// <summary>
        /// Supplies the cache file path that the SQLite cache service reads.
        /// </summary>
        private class CacheConfig : ISqliteCacheServiceConfig
        {
            public string OfflineCacheLocation { get; set; }
        }
    }
}
