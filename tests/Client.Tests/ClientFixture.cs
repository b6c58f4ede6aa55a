/*
 * Starts an in-process server with a chosen access-token lifetime, then builds a client container
 * the way a program does, points it at that server and logs in as admin. xUnit calls
 * InitializeAsync before the first test that uses the fixture and DisposeAsync after the last, so
 * the server and the container live as long as the collection or class does. Tests that need a
 * session of their own call BuildContainer to get a separate container.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Logging.Log4Net.Glue;
using Microsoft.AspNetCore.Builder;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Glue;
using Xunit;
using Client.Tests.Shared;

namespace Client.Tests
{
    /// <summary>
    /// A stand-in server on a free 127.0.0.1 port and a client container glued to it the way a
    /// program glues it; the admin user is logged in.
    /// </summary>
    public class ClientFixture : IAsyncLifetime
    {
        public const string Password = "Torrimex1!";
        private readonly double _tokenMinutes;
        private WebApplication _server;

        /// <summary>
        /// The default lifetime is 60 minutes, well beyond the client's early-refresh margin.
        /// </summary>
        public ClientFixture() : this(60)
        {
        }

        /// <summary>
        /// A server whose access tokens live the given number of minutes.
        /// </summary>
        protected ClientFixture(double tokenMinutes)
        {
            _tokenMinutes = tokenMinutes;
        }

        public IContainer Container { get; private set; }

        public T Get<T>() => Container.Resolve<T>();

        public async Task InitializeAsync()
        {
            // The lifetime is formatted with the invariant culture, so 1.5 is passed as "1.5" and
            // never as "1,5" under a comma-decimal culture.
            _server = TorrimexServer.Program.Build(new[] { "0", "--token-minutes", _tokenMinutes.ToString(System.Globalization.CultureInfo.InvariantCulture) });
            await _server.StartAsync();

            Container = BuildContainer();
            // The address is read from the running server rather than fixed in advance.
            Get<IServerLocationService>().SetServerLocation(TorrimexServer.Program.Address(_server));
            var login = await Get<IAuthorizationService>().UserLogin("admin", Password);
            // If the login fails, the server's messages are joined into the assertion text.
            Assert.True(login.Success, string.Join(", ", login.Messages));
        }

        /// <summary>
        /// This is static so that tests can build containers that share nothing with the fixture's.
        /// Log errors stay local instead of going to the API, and TestServerLocationService is
        /// handed to the repo glue.
        /// </summary>
        public static IContainer BuildContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterLog4NetOutputter();
            builder.RegisterTorrimexLogService(logErrorsToApi: false);
            builder.RegisterTorrimexRepos(typeof(TestServerLocationService));
            return builder.Build();
        }

        public async Task DisposeAsync()
        {
            // The null-conditional covers an InitializeAsync that failed before the container was
            // assigned.
            Container?.Dispose();
            await _server.StopAsync();
            await _server.DisposeAsync();
        }
    }

    /// <summary>
    /// Binds the "client" name to a single ClientFixture shared by every test class marked with it.
    /// </summary>
    [CollectionDefinition("client")]
    public class ClientCollection : ICollectionFixture<ClientFixture>
    {
    }
}
