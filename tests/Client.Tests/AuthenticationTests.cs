/*
 * Exercises client sign-in against the servers the fixtures start: user login and logout, agent
 * login by hardware key, reading a claim from a token, and refreshing an expired token before a
 * repo call. The first three tests share the "client" collection's logged-in fixture. The login
 * tests build their own container so that their logins and logouts act on a container separate
 * from the fixture's, and they copy the fixture's server location into it. TokenRefreshTests
 * instead gets its own ShortTokenFixture, whose tokens count as expired at once, and swaps the
 * stored tokens to drive both a successful and a refused refresh.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Torrimex.Client.Authentication;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// A fixture whose access tokens live one minute, so the client holds them as expired (it
    /// refreshes two minutes early).
    /// </summary>
    public sealed class ShortTokenFixture : ClientFixture
    {
        public ShortTokenFixture() : base(1)
        {
        }
    }

    /// <summary>
    /// Joins the "client" collection, so xUnit hands it the one ClientFixture shared with the other
    /// classes marked the same way and does not run those classes in parallel.
    /// </summary>
    [Collection("client")]
    public class AuthenticationTests
    {
        private readonly ClientFixture _fixture;

        public AuthenticationTests(ClientFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task UserLogsIn_AndAWrongPasswordIsRefused()
        {
            // A fresh container knows no server, so the fixture's server location is copied in
            // before any call.
            using (var container = ClientFixture.BuildContainer())
            {
                container.Resolve<IServerLocationService>().SetServerLocation(_fixture.Get<IServerLocationService>().GetServerLocation());
                var auth = container.Resolve<IAuthorizationService>();

                // A wrong password must fail with at least one server message and leave the user
                // logged out before the correct login is tried on the same service.
                var refused = await auth.UserLogin("admin", "wrong");
                Assert.False(refused.Success);
                Assert.NotEmpty(refused.Messages);
                Assert.False(auth.IsUserLoggedIn);

                var login = await auth.UserLogin("admin", ClientFixture.Password);
                Assert.True(login.Success);
                Assert.True(auth.IsUserLoggedIn);
                var user = await container.Resolve<IUserRepo>().GetLoggedInUser();
                Assert.Equal("admin", user.UserName);
                // The person id the service reports must equal the id the user repo returns for
                // the logged-in user.
                Assert.Equal(auth.GetLoggedInPersonId(), user.Id);
                Assert.NotNull(auth.GetLoggedInUserId());

                await auth.UserLogout();
                Assert.False(auth.IsUserLoggedIn);
                // Logout is expected to reach the container's other repos too, so the SKU repo
                // must no longer count itself authenticated.
                Assert.False(container.Resolve<ISkuRepo>().IsUserAuthenticated);
            }
        }

        [Fact]
        public async Task AgentLogsInWithItsHardwareKey_AndAnUnknownKeyIsRefused()
        {
            using (var container = ClientFixture.BuildContainer())
            {
                container.Resolve<IServerLocationService>().SetServerLocation(_fixture.Get<IServerLocationService>().GetServerLocation());
                var auth = container.Resolve<IAuthorizationService>();

                // An unknown hardware key is refused. "AGENT-0001" is expected to be known to the
                // server as "Print Station 1", and once it is logged in, an empty heartbeat must
                // be accepted.
                Assert.False((await auth.AgentLogin("NO-SUCH-KEY")).Success);
                Assert.True((await auth.AgentLogin("AGENT-0001")).Success);
                Assert.True(auth.IsAgentLoggedIn);
                Assert.Equal("Print Station 1", (await container.Resolve<IAgentRepo>().GetLoggedInAgent()).Name);
                Assert.True(await container.Resolve<IAgentRepo>().SendHeartBeat(new Torrimex.Client.Model.Dto.Agent.AgentHeartBeatDto()));
            }
        }

        [Fact]
        public void ClaimsAreReadFromBase64UrlTokens()
        {
            // The middle segment is unpadded and contains the URL-safe '_', so the helper must
            // read base64url rather than plain base64.
            var token = "e30.eyJyYW1wYXV0aC91c2VyaWQiOiIzZjI1MDRlMC00Zjg5LTExZDMtOWEwYy0wMzA1ZTgyYzMzMDEiLCJuIjoiPz8_In0.sig";
            Assert.Equal(Guid.Parse("3f2504e0-4f89-11d3-9a0c-0305e82c3301"), AuthHelpers.GetUserIdFromToken(token));
        }
    }

    /// <summary>
    /// Uses its own short-token server and container, not the shared collection fixture.
    /// </summary>
    public class TokenRefreshTests : IClassFixture<ShortTokenFixture>
    {
        private readonly ShortTokenFixture _fixture;

        public TokenRefreshTests(ShortTokenFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task AnExpiredTokenIsRefreshedBeforeTheCall_AndARefusedRefreshLogsTheUserOut()
        {
            var config = _fixture.Get<IAuthorisedHttpTransferConfigService>();
            var before = config.GetTokenGroup().UserTokens.Token;
            // One-minute tokens are inside the two-minute early-refresh margin, so the token from
            // the fixture's login is already expired.
            Assert.True(AuthHelpers.HasExpired(before));
            // Tokens carry times in whole seconds: one issued in the login's second would match.
            await Task.Delay(1100);

            // The query itself must trigger the refresh before it is sent, and then succeed; at
            // least two SKUs are expected on the server.
            var skus = await _fixture.Get<ISkuRepo>().QuerySkus();

            Assert.True(skus.Count >= 2);
            Assert.NotEqual(before, config.GetTokenGroup().UserTokens.Token);

            // Restoring the expired token with an unusable refresh token forces the next call into
            // a refresh that the server refuses.
            await config.SetUserTokenGroupAsync(new Torrimex.Client.Model.Dto.Authentication.TokenGroup { Token = before, Refresh = "not-a-token" });
            // The refused refresh surfaces as the repo's exception and logs the user out, after
            // which a new login must still succeed.
            await Assert.ThrowsAsync<Torrimex.Client.Exceptions.SkuRepoException>(() => _fixture.Get<ISkuRepo>().QuerySkus());
            Assert.False(_fixture.Get<IAuthorizationService>().IsUserLoggedIn);
            Assert.True((await _fixture.Get<IAuthorizationService>().UserLogin("admin", ClientFixture.Password)).Success);
        }
    }
}
