/*
 * Checks the online client glue and the forced-offline switch against the shared "client" fixture.
 * One test finds repo interfaces by reflection and resolves each one from the fixture's container.
 * The other takes the connectivity service offline and expects SKU calls to fail as connectivity
 * errors. It then brings the service back online and expects calls to succeed again.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Repo;
using Torrimex.Client.Repo.Offline;
using Xunit;

namespace Client.Tests
{
    [Collection("client")]
    public class ConnectivityTests
    {
        private readonly ClientFixture _fixture;

        public ConnectivityTests(ClientFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// The online glue resolves each repo interface a web repo implements (those whose cache
        /// the caller supplies, and the IBase* ones the offline-backed repos share, aside).
        /// </summary>
        [Fact]
        public void GlueResolvesEveryOnlineRepo()
        {
            // Concrete WebRepo subclasses, minus the CachedWebRepo ones, yield their interfaces
            // from the contract namespace whose names end in "Repo" and do not start with "IBase".
            // Distinct drops interfaces that several repos share.
            var repoInterfaces = typeof(ItemRepo).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(WebRepo)) && !t.IsSubclassOf(typeof(CachedWebRepo)))
                .SelectMany(t => t.GetInterfaces())
                .Where(i => i.Namespace == typeof(IItemRepo).Namespace && i.Name.EndsWith("Repo") && !i.Name.StartsWith("IBase"))
                .Distinct()
                .ToList();

            // Assert.All passes on an empty list, so requiring this known interface proves the
            // filter found something.
            Assert.Contains(typeof(IAuthenticationRepo), repoInterfaces);
            // Resolving each interface from the fixture's container shows the online glue
            // registers it.
            Assert.All(repoInterfaces, i => Assert.NotNull(_fixture.Container.Resolve(i)));
        }

        [Fact]
        public async Task ATakenOfflineDeviceRefusesCalls_UntilItIsTakenOnline()
        {
            var connectivity = _fixture.Get<ITorrimexOnlineConnectivityService>();
            var skus = _fixture.Get<ISkuRepo>();

            // The finally block brings the shared service back online even when an assertion
            // fails, because other tests in the collection use the same instance.
            connectivity.TakeOffline();
            try
            {
                Assert.True(skus.IsForcedOffline);
                Assert.False(skus.IsOnline);
                // While offline, the query must throw a WebException that counts as a connectivity
                // failure.
                var refused = await Assert.ThrowsAsync<WebException>(() => skus.QuerySkus());
                Assert.True(refused.IsConnectivityException());
            }
            finally
            {
                connectivity.TakeOnline();
            }

            // The check runs now and must report the server reachable before IsOnline and a new
            // query are tested.
            Assert.True(await connectivity.CheckOnlineNowAsync());
            Assert.True(skus.IsOnline);
            Assert.NotEmpty(await skus.QuerySkus());
        }
    }
}
