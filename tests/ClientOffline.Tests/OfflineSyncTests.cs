/*
 * Checks, against a freshly started offline client in each test, that the offline-backed repos
 * copy server entities into local storage and that those copies answer queries once the client is
 * offline. Each test makes changes through an online repo and syncs through the matching
 * offline-backed repo. It then calls GoOffline, so later reads can only come from the local copy.
 * The place counts rest on the server starting with two places, Store 1 and Warehouse, as the
 * ordered list in the first test shows.
 */
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Query.Builder;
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
            // The same repo object is cast to its base offline interface to reach SyncItemsAsync,
            // the incremental sync.
            var syncer = (IBaseOfflineRepo)places;
            var dock = await online.CreatePlace(new AddPlaceDto { Name = "Dock" });
            var yard = await online.CreatePlace(new AddPlaceDto { Name = "Yard" });
            Assert.True(await syncer.SyncItemsAsync());
            // Four is the two places the server starts with plus Dock and Yard.
            Assert.Equal(4, places.GetLocalSyncdEntityCount());

            Assert.True(await online.Delete(dock.Id));
            await online.UpdatePlace(new UpdatePlaceDto { Id = yard.Id, Name = "Yard 2" });
            await online.CreatePlace(new AddPlaceDto { Name = "Gate" });
            // This second sync must delete Dock locally, rename Yard and add Gate; a sync that
            // only added rows would leave Dock and Yard in the list below.
            Assert.True(await syncer.SyncItemsAsync());

            client.GoOffline();
            var local = await places.QueryPlaces("$orderby=Name");
            Assert.Equal(new[] { "Gate", "Store 1", "Warehouse", "Yard 2" }, local.Select(p => p.Name));
        }

        /// <summary>
        /// Syncs one repo, then checks its local count and that a last-sync date was recorded; the
        /// detail type's name is the assert message, so a failure names the repo.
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

            // The repos are synced one after another on the same client, so every expected count
            // is taken against the same server state.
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
            // The test rests on detail sync being on for the SKU repo, since the offline GetSku
            // below reads child rows that only a detail sync keeps.
            Assert.True(((IBaseOfflineRepo)skus).SyncDetailEntities);
            Assert.True(await skus.SyncOfflineData());

            client.GoOffline();
            // Offline, the SKU is first found by number among the local summaries, then its
            // detail, with its one extended property, is read back from the local store.
            var page = await skus.QuerySkus(QueryBuilder<SkuSummaryDto>.NewQuery(s => s.SkuNumber, "SKU-0002").Build());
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
            // The second full sync must overwrite the held Yard rather than add a row beside it,
            // which the two assertions below check together.
            Assert.True(await places.SyncOfflineData());

            client.GoOffline();
            var local = await places.QueryPlaces("$orderby=Name");
            Assert.Contains(local, p => p.Name == "Yard 2");
            Assert.DoesNotContain(local, p => p.Name == "Yard");
        }
    }
}
