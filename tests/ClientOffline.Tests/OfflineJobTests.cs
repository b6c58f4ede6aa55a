/*
 * End-to-end tests of the offline client, each using an OfflineClient that is started per test and
 * disposed with await using. They cover syncing places to the local database and querying them
 * offline, caching a create made offline and replaying it, logging in offline after an online
 * login, and database maintenance plus a rebuild when the recorded migration differs. Repos come
 * from client.Get, and connectivity is switched with GoOffline and GoOnlineAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Reasons;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Client.Service;
using Melvetor.Squid.Logging.Contract;
using Xunit;

namespace ClientOffline.Tests
{
    /// <summary>
    /// One test per job of the offline client, through the repos the glue registers.
    /// </summary>
    public class OfflineJobTests
    {
        [Fact]
        public async Task SyncedPlacesAreQueriedOfflineWithODataOptions()
        {
            await using var client = await OfflineClient.StartAsync();
            foreach (var name in new[] { "Aisle 3", "Aisle 1", "Dock", "Aisle 2" })
            {
                // Created while online, through the server-backed repo, before any sync.
                await client.Get<IPlaceRepo>().CreatePlace(new AddPlaceDto { Name = name });
            }

            var places = client.Get<IOfflineBackedPlaceRepo>();
            Assert.True(await places.SyncOfflineData());
            // Four places were created here, yet six are expected locally, so the count includes
            // places that exist before these creates.
            Assert.Equal(6, places.GetLocalSyncdEntityCount());

            client.GoOffline();
            var page = await places.QueryPlaces(QueryBuilder<PlaceSummaryDto>
                .NewQuery(p => p.Name, "Aisle", ComparisonOperator.StartsWith)
                .OrderBy(p => p.Name, OrderOperator.Desc).Take(2).Build());

            // Count is expected to be the total number of matches, three, while the page itself
            // holds only the two items Take(2) allows. Descending order gives Aisle 3, then Aisle
            // 2.
            Assert.Equal(3, page.Count);
            Assert.Equal(new[] { "Aisle 3", "Aisle 2" }, page.Select(p => p.Name));
        }

        [Fact]
        public async Task ACreateMadeOfflineIsCachedAndReachesTheServerWhenBackOnline()
        {
            await using var client = await OfflineClient.StartAsync();
            var reasons = client.Get<IOfflineBackedReasonRepo>();
            Assert.True(await reasons.SyncOfflineData());

            client.GoOffline();
            // Made while offline, the create goes into the request cache instead of to the server.
            await reasons.CreateReason(new AddReasonDto { ReasonCode = "LOST", Description = "Lost in transit", Scope = ReasonScope.Item });
            Assert.Equal(1, reasons.GetCachedRequestCount());

            await client.GoOnlineAsync();
            // The replay runs only after going online. It empties the cache, and afterwards the
            // reason can be found through the server repo.
            var results = await reasons.SyncCachedRequests();

            Assert.Equal(1, results.SuccessRequestCount);
            Assert.Equal(0, reasons.GetCachedRequestCount());
            var onServer = await client.Get<IReasonRepo>().QueryReasons(QueryBuilder<ReasonSummaryDto>.NewQuery(r => r.ReasonCode, "LOST").Build());
            Assert.Equal("Lost in transit", Assert.Single(onServer).Description);
        }

        [Fact]
        public async Task AUserLogsInOfflineAfterAnOnlineLogin_AndAWrongPasswordIsRefused()
        {
            await using var client = await OfflineClient.StartAsync(login: false);
            var auth = client.Get<IAuthorizationService>();
            // AllowOffline is set before the online login. The offline login below is expected to
            // succeed after it with the same user id.
            auth.AllowOffline = true;
            var online = await auth.UserLogin("admin", OfflineClient.Password);
            Assert.True(online.Success, string.Join(", ", online.Messages));
            var onlineUserId = auth.GetLoggedInUserId();
            await auth.UserLogout();

            client.GoOffline();
            // Offline, a wrong password is refused, and the result carries messages.
            var refused = await auth.UserLogin("admin", "wrong");
            Assert.False(refused.Success);
            Assert.NotEmpty(refused.Messages);

            var offline = await auth.UserLogin("admin", OfflineClient.Password);
            Assert.True(offline.Success);
            Assert.True(auth.IsUserLoggedIn);
            Assert.Equal(onlineUserId, auth.GetLoggedInUserId());
        }

        [Fact]
        public async Task MaintenanceVacuums_AndTheDatabaseIsRebuiltWhenItsLastMigrationDiffers()
        {
            await using var client = await OfflineClient.StartAsync();
            // The maintenance service is built directly on the client's log service and database
            // config. One optimisation run leaves one maintenance record.
            var maintenance = new OfflineDatabaseMaintenanceService(client.Get<ILogService>(), client.DbConfig);
            Assert.True(await maintenance.RunOptimizationNow());
            using (var context = new TorrimexClientContext(client.DbConfig))
            {
                Assert.Equal(1, context.RepoMaintenanceRecords.Count());
                // Rewrites the applied-migration id so it no longer matches the latest. The block
                // closes this context before the next one opens. That next context is expected to
                // rebuild the database, so the maintenance record is gone and only the latest
                // migration is listed as applied.
                context.Database.ExecuteSqlRaw("UPDATE __EFMigrationsHistory SET MigrationId = {0}", "20000101000000_older");
            }

            using (var context = new TorrimexClientContext(client.DbConfig))
            {
                Assert.Equal(0, context.RepoMaintenanceRecords.Count());
                Assert.Equal(context.Database.GetMigrations().Last(), context.Database.GetAppliedMigrations().Single());
            }
        }
    }
}
