/*
 * Starts a server in-process and builds a client container whose repos write to a database file
 * owned by this instance. It points the client at the server and, unless told not to, logs in as
 * admin. Tests drop and restore connectivity through GoOffline and GoOnlineAsync, and disposal
 * stops the server and deletes the database files. Instances are made through StartAsync, since
 * the default constructor leaves both the server and the container null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging.Log4Net.Glue;
using Microsoft.AspNetCore.Builder;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Glue;
using Xunit;
using Client.Tests.Shared;

namespace ClientOffline.Tests
{
    /// <summary>
    /// A stand-in server on a free 127.0.0.1 port and a client glued with an offline database of
    /// its own (a new file per test), online and logged in as admin.
    /// </summary>
    public sealed class OfflineClient : IAsyncDisposable
    {
        public const string Password = "Torrimex1!";
        private WebApplication _server;

        public IContainer Container { get; private set; }

        /// <summary>
        /// A new GUID in the file name gives each instance its own database, so tests do not share
        /// offline rows.
        /// </summary>
        public DefaultOfflineDbConfig DbConfig { get; } = new DefaultOfflineDbConfig
        {
            DbConnectionString = Path.Combine(Path.GetTempPath(), "torrimex-offline-" + Guid.NewGuid().ToString("N") + ".db"),
            CachedMediaFilePath = Path.GetTempPath(),
        };

        public T Get<T>() => Container.Resolve<T>();

        public IOnlineConnectivityService Connectivity => Get<IOnlineConnectivityService>();

        public static async Task<OfflineClient> StartAsync(bool login = true)
        {
            var client = new OfflineClient();
            client._server = TorrimexServer.Program.Build(new[] { "0" });
            await client._server.StartAsync();

            var builder = new ContainerBuilder();
            builder.RegisterLog4NetOutputter();
            builder.RegisterTorrimexLogService(logErrorsToApi: false);
            // Passing DbConfig here is what ties the repos to this instance's database file, and
            // log errors are kept from the API.
            builder.RegisterTorrimexRepos(typeof(TestServerLocationService), client.DbConfig);
            client.Container = builder.Build();
            // The location is set before the online check, and that check fails the start at once
            // if the client cannot reach the server.
            client.Get<IServerLocationService>().SetServerLocation(TorrimexServer.Program.Address(client._server));
            Assert.True(await client.Connectivity.CheckOnlineNowAsync());

            if (login)
            {
                var result = await client.Get<IAuthorizationService>().UserLogin("admin", Password);
                Assert.True(result.Success, string.Join(", ", result.Messages));
            }

            return client;
        }

        /// <summary>
        /// The user's offline button: the repos take the offline path at once.
        /// </summary>
        public void GoOffline() => Connectivity.TakeOffline();

        public async Task GoOnlineAsync()
        {
            Connectivity.TakeOnline();
            // After TakeOnline, the check must also reach the server before the test goes on.
            Assert.True(await Connectivity.CheckOnlineNowAsync());
        }

        public async ValueTask DisposeAsync()
        {
            Container?.Dispose();
            await _server.StopAsync();
            await _server.DisposeAsync();
            // Deletion comes last, after the container and the server are gone.
            DeleteDatabase(DbConfig.DbConnectionString);
        }

        /// <summary>
        /// Removes a test database with its WAL files; a file still open stays.
        /// </summary>
        public static void DeleteDatabase(string path)
        {
            // Each file is tried on its own, so a locked main file does not keep the -wal and -shm
            // files from being deleted; File.Delete raises no error for a file that is missing.
            foreach (var file in new[] { path, path + "-wal", path + "-shm" })
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
