using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;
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

namespace ClientProcessing.Tests
{
    /// <summary>
    /// A stand-in server on a free 127.0.0.1 port, with client containers glued to it the way a
    /// program glues them (errors logged to the API, portal status debounced by 400 ms).
    /// </summary>
    public class ServerFixture : IAsyncLifetime
    {
        public const string Password = "Torrimex1!";
        public const string AgentKey = "AGENT-0001";
        private WebApplication _server;

        public string Address { get; private set; }

        /// <summary>
        /// A container whose admin user is logged in.
        /// </summary>
        public IContainer Container { get; private set; }

        public T Get<T>() => Container.Resolve<T>();

        public async Task InitializeAsync()
        {
            _server = TorrimexServer.Program.Build(new[] { "0" });
            await _server.StartAsync();
            Address = TorrimexServer.Program.Address(_server);
            Container = await NewContainerAsync();
            var login = await Get<IAuthorizationService>().UserLogin("admin", Password);
            Assert.True(login.Success, string.Join(", ", login.Messages));
        }

        /// <summary>
        /// A new client container pointed at the server and online, nobody logged in; the
        /// caller's own registrations are added last.
        /// </summary>
        public async Task<IContainer> NewContainerAsync(Action<ContainerBuilder> register = null)
        {
            var builder = new ContainerBuilder();
            builder.RegisterLog4NetOutputter();
            builder.RegisterTorrimexLogService();
            builder.RegisterTorrimexRepos(typeof(TestServerLocationService));
            builder.RegisterPortalStatusService(400, 3000, sendSensorStatusChange: true);
            register?.Invoke(builder);
            var container = builder.Build();
            container.Resolve<IServerLocationService>().SetServerLocation(Address);
            Assert.True(await container.Resolve<IOnlineConnectivityService>().CheckOnlineNowAsync());
            return container;
        }

        /// <summary>
        /// A server set read straight from the server with the logged-in user's token.
        /// </summary>
        public async Task<JsonArray> ServerItemsAsync(string service, string plural)
        {
            using (var http = new HttpClient())
            {
                var token = Get<IAuthorisedHttpTransferConfigService>().GetTokenGroup().UserTokens.Token;
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                var page = JsonNode.Parse(await http.GetStringAsync($"{Address.TrimEnd('/')}/{service}/GetFiltered{plural}"));
                return (JsonArray)page["Items"];
            }
        }

        public async Task DisposeAsync()
        {
            Container?.Dispose();
            await _server.StopAsync();
            await _server.DisposeAsync();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// Polling for conditions that come true on other threads.
    /// </summary>
    public static class Eventually
    {
        public static async Task<bool> TrueAsync(Func<Task<bool>> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < end)
            {
                if (await condition())
                {
                    return true;
                }

                await Task.Delay(50);
            }

            return await condition();
        }
    }
}
