using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Offline;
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
            var syncer = (IBaseOfflineRepo)places;
            var dock = await online.CreatePlace(new AddPlaceDto { Name = "Dock" });
            var yard = await online.CreatePlace(new AddPlaceDto { Name = "Yard" });
            Assert.True(await syncer.SyncItemsAsync());
            Assert.Equal(4, places.GetLocalSyncdEntityCount());

            Assert.True(await online.Delete(dock.Id));
            await online.UpdatePlace(new UpdatePlaceDto { Id = yard.Id, Name = "Yard 2" });
            await online.CreatePlace(new AddPlaceDto { Name = "Gate" });
            Assert.True(await syncer.SyncItemsAsync());

            client.GoOffline();
            var local = await places.QueryPlaces("$orderby=Name");
            Assert.Equal(new[] { "Gate", "Store 1", "Warehouse", "Yard 2" }, local.Select(p => p.Name));
        }

        [Fact]
        public async Task ADetailSyncKeepsTheEntitiesChildRowsOffline()
        {
            await using var client = await OfflineClient.StartAsync();
            var skus = client.Get<IOfflineBackedSkuRepo>();
            Assert.True(((IBaseOfflineRepo)skus).SyncDetailEntities);
            Assert.True(await skus.SyncOfflineData());

            client.GoOffline();
            var page = await skus.QuerySkus(QueryBuilder<SkuSummaryDto>.NewQuery(s => s.SkuNumber, "SKU-0002").Build());
            var red = await skus.GetSku(Assert.Single(page).Id);
            Assert.Equal("Red", Assert.Single(red.SkuExtendedPropertyList).Value);
        }
    }
}
