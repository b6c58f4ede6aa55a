/*
 * Tests of the rules beneath the offline jobs. The schema made by the initial migration must match
 * the EF Core model column by column. A cached request the server refuses must not block later
 * ones. An agent logs in by hardware key offline and sends a heartbeat alongside a user, and the
 * SqliteCacheService file must work next to the EF Core database. Each database or cache file goes
 * to a unique temporary path, so tests share no files.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging.Contract;
using Microsoft.EntityFrameworkCore;
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Model.Dto.Portals.Clusters;
using Torrimex.Client.Model.Dto.Reasons;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Torrimex.Client.Repo.Cache;
using Torrimex.Client.Service;
using Xunit;

namespace ClientOffline.Tests
{
    /// <summary>
    /// The rules under the jobs: the schema, replay of refused requests, agent offline login and
    /// the two SQLite libraries side by side.
    /// </summary>
    public class OfflineRuleTests
    {
        /// <summary>
        /// Each call gives a new file name from a fresh GUID under the temp folder.
        /// </summary>
        private static DefaultOfflineDbConfig NewDb() => new DefaultOfflineDbConfig
        {
            DbConnectionString = Path.Combine(Path.GetTempPath(), "torrimex-offline-" + Guid.NewGuid().ToString("N") + ".db"),
        };

        [Fact]
        public void TheInitMigrationCreatesEveryColumnTheContextMaps_WithItsNullability()
        {
            var db = NewDb();
            // Creating the context is expected to create and migrate the file, because the loop
            // below reads its tables directly.
            using var context = new TorrimexClientContext(db);
            var connection = context.Database.GetDbConnection();
            foreach (var entityType in context.Model.GetEntityTypes())
            {
                using var command = connection.CreateCommand();
                command.CommandText = "SELECT name, \"notnull\" FROM pragma_table_info($table)";
                var parameter = command.CreateParameter();
                parameter.ParameterName = "$table";
                parameter.Value = entityType.GetTableName();
                command.Parameters.Add(parameter);
                var columns = new System.Collections.Generic.Dictionary<string, bool>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // In SQLite the notnull column is 1 for a NOT NULL column and 0 otherwise.
                        columns[reader.GetString(0)] = reader.GetInt64(1) == 1;
                    }
                }

                foreach (var property in entityType.GetProperties())
                {
                    // Every mapped property must have a column. The message names table.column so
                    // a failure points straight at it.
                    Assert.True(columns.TryGetValue(property.GetColumnName(), out var notNull), $"{entityType.GetTableName()}.{property.GetColumnName()}");
                    // Columns of a derived type share its base's table, so they allow null there.
                    var expectNotNull = !property.IsNullable && property.DeclaringEntityType.BaseType == null;
                    Assert.True(notNull == expectNotNull, $"{entityType.GetTableName()}.{property.GetColumnName()} not null: {notNull}");
                }
            }

            // Disposed before the file is deleted, since an open connection would keep the file in
            // use.
            context.Dispose();
            OfflineClient.DeleteDatabase(db.DbConnectionString);
        }

        [Fact]
        public async Task ACachedRequestTheServerRefusesIsDropped_SoLaterRequestsStillGo()
        {
            await using var client = await OfflineClient.StartAsync();
            var reasons = client.Get<IOfflineBackedReasonRepo>();
            Assert.True(await reasons.SyncOfflineData());

            client.GoOffline();
            // The empty ReasonCode is expected to be refused by the server during replay.
            await reasons.CreateReason(new AddReasonDto { ReasonCode = "", Description = "No code" });
            await reasons.CreateReason(new AddReasonDto { ReasonCode = "WET", Description = "Water damage" });
            Assert.Equal(2, reasons.GetCachedRequestCount());

            await client.GoOnlineAsync();
            var results = await reasons.SyncCachedRequests();

            // Both requests are expected to leave the cache, with SuccessRequestCount at 2. The
            // later WET request still reaches the server, and the refused one is not stored.
            Assert.Equal(2, results.SuccessRequestCount);
            Assert.Equal(0, reasons.GetCachedRequestCount());
            var onServer = await client.Get<IReasonRepo>().QueryReasons();
            Assert.Contains(onServer, r => r.ReasonCode == "WET");
            Assert.DoesNotContain(onServer, r => r.Description == "No code");
        }

        [Fact]
        public async Task AnAgentLogsInOfflineWithItsHardwareKey_AndAnUnknownKeyIsRefused()
        {
            // Starts without a logged-in user, so the first login here is the online agent login.
            await using var client = await OfflineClient.StartAsync(login: false);
            var auth = client.Get<IAuthorizationService>();
            auth.AllowOffline = true;
            Assert.True((await auth.AgentLogin("AGENT-0001")).Success);
            var agentId = auth.GetLoggedInAgentId();

            client.GoOffline();
            // Offline, an unknown hardware key is refused. The key used online is accepted and
            // gives back the same agent id.
            Assert.False((await auth.AgentLogin("NO-SUCH-KEY")).Success);
            Assert.True((await auth.AgentLogin("AGENT-0001")).Success);
            Assert.Equal(agentId, auth.GetLoggedInAgentId());
        }

        [Fact]
        public async Task AnAgentLogsInWhileAUserIsLoggedIn_AndItsHeartbeatReachesTheServer()
        {
            // The default start logs a user in, so the agent login happens on top of that session.
            await using var client = await OfflineClient.StartAsync();
            var auth = client.Get<IAuthorizationService>();
            auth.AllowOffline = true;
            var login = await auth.AgentLogin("AGENT-0001");
            Assert.True(login.Success, string.Join(", ", login.Messages));

            var agents = client.Get<IAgentRepo>();
            // The heartbeat is then expected to show on the logged-in agent as
            // LastHeartBeatDateTime.
            Assert.True(await agents.SendHeartBeat(new Torrimex.Client.Model.Dto.Agent.AgentHeartBeatDto()));
            Assert.NotNull((await agents.GetLoggedInAgent()).LastHeartBeatDateTime);
        }

        /// <summary>
        /// Empty subclass of SqliteCacheEntity, used only as the cache's stored row type.
        /// </summary>
        public class CachedClusterEntity : SqliteCacheEntity
        {
        }

        private class CacheConfig : ISqliteCacheServiceConfig
        {
            /// <summary>
            /// Each config instance points the cache at its own new file under temp.
            /// </summary>
            public string OfflineCacheLocation { get; } = Path.Combine(Path.GetTempPath(), "torrimex-cache-" + Guid.NewGuid().ToString("N") + ".db");
        }

        [Fact]
        public async Task TheSqliteNetCacheAndTheEfDatabaseWorkSideBySide()
        {
            await using var client = await OfflineClient.StartAsync();
            var config = new CacheConfig();
            var cache = new SqliteCacheService<CachedClusterEntity, ClusterDto>(client.Get<ISerialiserService>(), config, client.Get<ILogService>());
            using var context = new TorrimexClientContext(client.DbConfig);

            // The first argument is null, and "AddCluster" is stored as the entry's extra text.
            // The place query that follows uses the EF Core database while the cache holds this
            // entry.
            cache.Push(new CachedEntity<ClusterDto>(null, new ClusterDto { PlaceTagNumber = "P-1" }, "AddCluster"));
            Assert.NotEmpty(await client.Get<IOfflineBackedPlaceRepo>().QueryPlaces());
            var cached = Assert.Single(cache.CopyCache());

            Assert.Equal("P-1", cached.Entity.PlaceTagNumber);
            Assert.Equal("AddCluster", cached.Extra);
            // Pushing into the cache file adds nothing to the EF Core database's sync records.
            Assert.Equal(0, context.RepoSyncRecords.Count());
            // Removing by the entry's id empties the cache. The cache file is then deleted.
            cache.Remove(cached.Id);
            Assert.Empty(cache.CopyCache());
            OfflineClient.DeleteDatabase(config.OfflineCacheLocation);
        }
    }
}
