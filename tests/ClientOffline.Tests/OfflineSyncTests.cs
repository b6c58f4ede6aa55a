/*
 * Drives the offline-backed repos against a live server. Data is written through the online repos,
 * pulled into the local database by SyncItemsAsync or SyncOfflineData, then read back after
 * GoOffline so that queries come from local storage. Subclasses override GetDetailedEntities to
 * throw while a flag is set. They show how each sync entry point reports a failed fetch, and that
 * the following sync brings in the missing entities. Each test starts its own OfflineClient, so no
 * rows carry over between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Logging.Contract;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Client.Repo.Offline;
using Xunit;

namespace ClientOffline.Tests
{
    /// <summary>
    /// The sync rules the offline jobs rest on: incremental changes and deletions, detail sync.
    /// </summary>
    public class OfflineSyncTests
    {
        [Fact]
        public async Task AnIncrementalSyncBringsServerChangesAndDeletions()
        {
            await using var client = await OfflineClient.StartAsync();
            var online = client.Get<IPlaceRepo>();
            var places = client.Get<IOfflineBackedPlaceRepo>();
            // The same object is cast to IBaseOfflineRepo to reach SyncItemsAsync.
            var syncer = (IBaseOfflineRepo)places;
            var dock = await online.CreatePlace(new AddPlaceDto { Name = "Dock" });
            var yard = await online.CreatePlace(new AddPlaceDto { Name = "Yard" });
            Assert.True(await syncer.SyncItemsAsync());
            // The count is four, not two: besides Dock and Yard, the server already holds two
            // places, the Store 1 and Warehouse seen below.
            Assert.Equal(4, places.GetLocalSyncdEntityCount());

            Assert.True(await online.Delete(dock.Id));
            await online.UpdatePlace(new UpdatePlaceDto { Id = yard.Id, Name = "Yard 2" });
            await online.CreatePlace(new AddPlaceDto { Name = "Gate" });
            Assert.True(await syncer.SyncItemsAsync());

            client.GoOffline();
            var local = await places.QueryPlaces("$orderby=Name");
            // Dock is gone, Yard shows its new name and Gate is new, so the second incremental
            // sync carried a deletion, an update and a creation.
            Assert.Equal(new[] { "Gate", "Store 1", "Warehouse", "Yard 2" }, local.Select(p => p.Name));
        }

        /// <summary>
        /// The detail type's name is the message of each assertion, so a failure names the repo; a
        /// sync must also record a last-sync date.
        /// </summary>
        private static async Task AssertSyncs<TSummary, TDetail>(IOfflineRepoBase<TSummary, TDetail> repo, long expected)
        {
            Assert.True(await repo.SyncOfflineData(), typeof(TDetail).Name);
            Assert.True(expected == repo.GetLocalSyncdEntityCount(), typeof(TDetail).Name);
            Assert.NotNull(repo.GetLastSyncDate());
        }

        [Fact]
        public async Task EveryOfflineBackedRepoSyncsItsEntitiesFromTheServer()
        {
            await using var client = await OfflineClient.StartAsync();
            await client.Get<IEventRecordRepo>().CreateEventType(new AddEventTypeDto { Name = "Inspected" });
            await client.Get<ICollectionRepo>().CreateCollection(new AddCollectionDto { Name = "Stocktake" });

            // Each repo syncs on its own and must then hold exactly the given count of entities.
            await AssertSyncs(client.Get<IOfflineBackedItemRepo>(), 1);
            await AssertSyncs(client.Get<IOfflineBackedPersonRepo>(), 1);
            await AssertSyncs(client.Get<IOfflineBackedPlaceRepo>(), 2);
            await AssertSyncs(client.Get<IOfflineBackedSkuRepo>(), 2);
            await AssertSyncs(client.Get<IOfflineBackedTemplateRepo>(), 1);
            await AssertSyncs(client.Get<IOfflineBackedReasonRepo>(), 1);
            await AssertSyncs(client.Get<IOfflineBackedEventRecordRepo>(), 1);
            await AssertSyncs(client.Get<IOfflineBackedCollectionRepo>(), 1);
        }

        [Fact]
        public async Task ADetailSyncKeepsTheEntitiesChildRowsOffline()
        {
            await using var client = await OfflineClient.StartAsync();
            var skus = client.Get<IOfflineBackedSkuRepo>();
            // The SKU repo syncs details, which is why its child rows are still there once the
            // client is offline.
            Assert.True(((IBaseOfflineRepo)skus).SyncDetailEntities);
            Assert.True(await skus.SyncOfflineData());

            client.GoOffline();
            var page = await skus.QuerySkus(QueryBuilder<SkuSummaryDto>.NewQuery(s => s.SkuNumber, "SKU-0002").Build());
            // Assert.Single demands exactly one SKU-0002 in the local query; GetSku then reads its
            // detail, whose one extended property must be Red.
            var red = await skus.GetSku(Assert.Single(page).Id);
            Assert.Equal("Red", Assert.Single(red.SkuExtendedPropertyList).Value);
        }

        [Fact]
        public async Task ASecondDataSyncBringsServerUpdatesToEntitiesAlreadyHeld()
        {
            await using var client = await OfflineClient.StartAsync();
            var online = client.Get<IPlaceRepo>();
            var places = client.Get<IOfflineBackedPlaceRepo>();
            var yard = await online.CreatePlace(new AddPlaceDto { Name = "Yard" });
            Assert.True(await places.SyncOfflineData());

            await online.UpdatePlace(new UpdatePlaceDto { Id = yard.Id, Name = "Yard 2" });
            Assert.True(await places.SyncOfflineData());

            client.GoOffline();
            var local = await places.QueryPlaces("$orderby=Name");
            Assert.Contains(local, p => p.Name == "Yard 2");
            // The second SyncOfflineData replaces the held row rather than adding a new one beside
            // it, so the old name is gone.
            Assert.DoesNotContain(local, p => p.Name == "Yard");
        }

        /// <summary>
        /// The SKU repo, whose sync fetches details, with a detail fetch that fails while Failing is set.
        /// </summary>
        private class SkuRepoWithFailingDetails : OfflineBackedSkuRepo
        {
            /// <summary>
            /// The field is public and true by default, so a test can start in the failing state
            /// and switch it off between syncs.
            /// </summary>
            public bool Failing = true;

            public SkuRepoWithFailingDetails(OfflineClient client)
                : base(client.Get<ILogService>(), client.DbConfig, client.Get<IPermissionService>(), client.Get<ITorrimexOnlineConnectivityService>(),
                      client.Get<ISkuRepo>(), client.Get<IOfflineBackedTemplateRepo>(), client.Get<IAuthorisedHttpTransferConfigService>())
            {
            }

            /// <summary>
            /// The throw happens in the call itself, not in a returned task, so the repo's caller
            /// sees a synchronous exception.
            /// </summary>
            public override Task<List<SkuDetailDto>> GetDetailedEntities(IEnumerable<Guid> ids) =>
                Failing ? throw new InvalidOperationException("detail fetch failed") : base.GetDetailedEntities(ids);
        }

        [Fact]
        public async Task ADataSyncWhoseChunkFailsThrowsAndTheNextSyncBringsTheChunk()
        {
            await using var client = await OfflineClient.StartAsync();
            // The first sync runs clean, so that only the SKU made next is new to the following
            // sync.
            var skus = new SkuRepoWithFailingDetails(client) { Failing = false };
            Assert.True(await skus.SyncOfflineData());
            await client.Get<ISkuRepo>().CreateSku(new AddSkuDto { Name = "SKU-0009", SkuNumber = "SKU-0009" });

            skus.Failing = true;
            var failed = skus.SyncOfflineData();
            // The race against a 60-second delay keeps a sync that never finishes from hanging the
            // test; the failed sync must end, faulted with the fetch's exception.
            Assert.Same(failed, await Task.WhenAny(failed, Task.Delay(TimeSpan.FromSeconds(60))));
            await Assert.ThrowsAsync<InvalidOperationException>(() => failed);

            skus.Failing = false;
            Assert.True(await skus.SyncOfflineData());
            // The count is three: the two SKUs held at first plus SKU-0009, fetched by the sync
            // after the failed one.
            Assert.Equal(3, skus.GetLocalSyncdEntityCount());
        }

        [Fact]
        public async Task AnItemSyncWhosePageFailsReportsFalseAndTheNextSyncBringsThePage()
        {
            await using var client = await OfflineClient.StartAsync();
            var skus = new SkuRepoWithFailingDetails(client);
            // Unlike SyncOfflineData above, SyncItemsAsync reports the failed detail fetch as
            // false instead of throwing.
            Assert.False(await skus.SyncItemsAsync());

            skus.Failing = false;
            Assert.True(await skus.SyncItemsAsync());
            // Once the fetch works again, the repo holds the two SKUs the server has here.
            Assert.Equal(2, skus.GetLocalSyncdEntityCount());
        }

        /// <summary>
        /// The collection repo, whose own sync fetches details, with a detail fetch that fails while Failing is set.
        /// </summary>
        private class CollectionRepoWithFailingDetails : OfflineBackedCollectionRepo
        {
            public bool Failing = true;

            public CollectionRepoWithFailingDetails(OfflineClient client)
                : base(client.Get<ILogService>(), client.DbConfig, client.Get<IPermissionService>(), client.Get<ITorrimexOnlineConnectivityService>(),
                      client.Get<ICollectionRepo>(), client.Get<IOfflineBackedTemplateRepo>(), client.Get<IOfflineBackedItemRepo>(),
                      client.Get<IOfflineBackedPersonRepo>(), client.Get<IOfflineBackedPlaceRepo>(), client.Get<IAuthorisedHttpTransferConfigService>())
            {
            }

            public override Task<List<CollectionDetailDto>> GetDetailedEntities(IEnumerable<Guid> ids) =>
                Failing ? throw new InvalidOperationException("detail fetch failed") : base.GetDetailedEntities(ids);
        }

        [Fact]
        public async Task ACollectionSyncWhosePageFailsReportsFalseAndTheNextSyncBringsThePage()
        {
            await using var client = await OfflineClient.StartAsync();
            // The collection exists on the server before the repo is built, so the first sync has
            // a page to fetch and fail on.
            await client.Get<ICollectionRepo>().CreateCollection(new AddCollectionDto { Name = "Stocktake" });
            var collections = new CollectionRepoWithFailingDetails(client);
            // A collection sync with a failing detail fetch reports false, as the SKU item sync
            // does.
            Assert.False(await collections.SyncOfflineData());

            collections.Failing = false;
            Assert.True(await collections.SyncOfflineData());
            Assert.Equal(1, collections.GetLocalSyncdEntityCount());
        }
    }
}
