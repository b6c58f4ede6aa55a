/*
 * Exercises the client's online connectivity service and its request retry helper against the
 * shared test server. The heartbeat test wires the service's heartbeat event to the portal status
 * service, then logs an agent in and out to show when beats flow. The retry test drives
 * RequestWithRetryAsync with delegates that fail in set ways and counts how often each one is
 * called.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Logging.Contract;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Extensions;
using Xunit;

namespace ClientProcessing.Tests
{
    /// <summary>
    /// Joins the xUnit collection named server, so these tests share one ServerFixture and do not
    /// run in parallel with the other classes in that collection.
    /// </summary>
    [Collection("server")]
    public class ConnectivityTests
    {
        private readonly ServerFixture _fixture;

        public ConnectivityTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Heartbeats go out only while an agent is logged in; each one the program sends stamps
        /// the agent on the server.
        /// </summary>
        [Fact]
        public async Task HeartbeatWhileAgentLoggedIn()
        {
            using (var container = await _fixture.NewContainerAsync())
            {
                var connectivity = container.Resolve<ITorrimexOnlineConnectivityService>();
                var beats = 0;
                connectivity.OnSendHeartBeat += async (s, e) =>
                {
                    // Interlocked keeps the count right if beats arrive on more than one thread.
                    Interlocked.Increment(ref beats);
                    await container.Resolve<IPortalStatusService>().SendHeartbeatAsync();
                };
                connectivity.SetHeartbeatInterval(50);
                // Six heartbeat intervals pass with no agent logged in, and no beat may fire in
                // that time.
                await Task.Delay(300);
                Assert.Equal(0, beats);

                Assert.True((await container.Resolve<IAuthorizationService>().AgentLogin(ServerFixture.AgentKey)).Success);
                var agents = container.Resolve<IAgentRepo>();
                Assert.True(await Eventually.TrueAsync(async () => (await agents.GetLoggedInAgent()).LastHeartBeatDateTime != null));

                await container.Resolve<IAuthorizationService>().AgentLogout();
                // The pause lets any beat already under way finish before the count is taken; the
                // next 300 ms must then add none.
                await Task.Delay(200);
                var after = beats;
                await Task.Delay(300);
                Assert.Equal(after, beats);
            }
        }

        /// <summary>
        /// A connectivity failure is retried until the call succeeds; any other failure ends at
        /// once with an error result; the retries stop at the limit.
        /// </summary>
        [Fact]
        public async Task RequestsRetryConnectivityFailures()
        {
            var log = _fixture.Get<ILogService>();
            var calls = 0;
            var recovered = await RepoExtensions.RequestWithRetryAsync(async () =>
            {
                await Task.Yield();
                // Calls one and two throw a connection failure and call three returns, so there
                // are three calls in all.
                if (++calls < 3)
                {
                    throw new WebException("down", WebExceptionStatus.ConnectFailure);
                }

                return "ok";
            }, log, backoffDelayMs: 10);
            Assert.True(recovered.IsSuccess);
            Assert.Equal("ok", recovered.ReturnValue);
            Assert.Equal(3, calls);

            calls = 0;
            // An exception that is not a connectivity failure is not retried: there is one call,
            // and the exception comes back in the result.
            var broken = await RepoExtensions.RequestWithRetryAsync<string>(() => { calls++; throw new InvalidOperationException("bug"); }, log, backoffDelayMs: 10);
            Assert.False(broken.IsSuccess);
            Assert.IsType<InvalidOperationException>(broken.Exception);
            Assert.Equal(1, calls);

            calls = 0;
            // With maxRetries 2 there are two calls, so the limit counts every attempt, the first
            // one included.
            var down = await RepoExtensions.RequestWithRetryAsync<string>(() => { calls++; throw new WebException("down", WebExceptionStatus.ConnectFailure); }, log, backoffDelayMs: 10, maxRetries: 2);
            Assert.False(down.IsSuccess);
            Assert.Equal(2, calls);
        }
    }
}
