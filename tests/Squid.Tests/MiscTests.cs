/*
 * Tests an online-connectivity service against a local HTTP ping endpoint, a GS1 barcode parser,
 * and the console host loop of hosted services. The connectivity test starts a SimpleHttpServer,
 * resolves the service from an Autofac container with a list log outputter, and checks its events
 * as the server is stopped and restarted. The parser tests check field splitting against known
 * outputs. The console tests swap Console.In for a fixed StringReader, because ConsoleRun reads
 * the process-wide console input, and restore it afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Base;
using Melvetor.Squid.Contract.Net.Server;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Glue;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Net.Server.Http;
using Melvetor.Squid.Net.Server.Http.Handlers;
using Melvetor.Squid.Parsers.Gs1;
using Xunit;
using static Squid.Tests.TestSupport;

namespace Squid.Tests
{
    public class MiscTests
    {
        [Fact]
        public async Task OnlineConnectivityServiceGoesOnlineBeatsAndGoesOfflineAfterDebouncedFailures()
        {
            var port = FreeTcpPort();
            var server = new SimpleHttpServer(port, NewLog());
            server.RegisterRequestHandler("ping", new SimpleHttpServerGetJsonRequestHandler<bool>(d => new SimpleHttpServerHandlerResponse<bool>(true), requiresAuth: false));
            server.Start();

            var builder = new ContainerBuilder();
            builder.RegisterInstance(new ListOutputter()).As<ILogOuttputer>();
            builder.RegisterOnlineConnectivityService($"http://127.0.0.1:{port}/ping", 300, 200, 100, true, 2);
            using (var container = builder.Build())
            {
                var service = container.Resolve<IOnlineConnectivityService>();
                // The handlers are raised from the service's own threads, so the events go into a
                // thread-safe queue and the beat count uses Interlocked.
                var events = new ConcurrentQueue<string>();
                var beats = 0;
                service.OnSystemOnline += (s, e) => events.Enqueue("online");
                service.OnSystemOffline += (s, e) => events.Enqueue("offline");
                service.OnSendHeartBeat += (s, e) => Interlocked.Increment(ref beats);

                Assert.True(WaitFor(service.IsDeviceOnline));
                Assert.True(WaitFor(() => beats >= 2));

                // Stopping the server makes every ping fail; the test then expects exactly one
                // "online" followed by one "offline" event.
                server.Stop();
                Assert.True(WaitFor(() => events.Contains("offline")));
                Assert.False(service.IsDeviceOnline());
                Assert.Equal(new[] { "online", "offline" }, events.ToArray());
                Assert.False(await service.CheckOnlineNowAsync());

                // Forced offline holds even when the URL answers again.
                service.TakeOffline();
                // The server is rebuilt on the same port because the stopped instance is not
                // started again.
                server = new SimpleHttpServer(port, NewLog());
                server.RegisterRequestHandler("ping", new SimpleHttpServerGetJsonRequestHandler<bool>(d => new SimpleHttpServerHandlerResponse<bool>(true), requiresAuth: false));
                server.Start();
                // This gives the service time to poll the live URL again; it must still report
                // offline because TakeOffline was called.
                Thread.Sleep(500);
                Assert.False(service.IsDeviceOnline());
                service.TakeOnline();
                Assert.True(WaitFor(service.IsDeviceOnline));
                server.Stop();
            }
        }

        [Fact]
        public void Gs1ParserSplitsFixedAndSeparatorEndedVariableFields()
        {
            var gs = Gs1BarcodeParser.GroupSeparator;
            // The leading "]C1" is not expected back as a field. The 01 field takes 14 digits and
            // 17 takes 6 with no separator. 10 is variable and ends at the group separator, giving
            // "LOT-7". 3102 takes 6 digits, "001250". 21 runs to the end of the input, giving
            // "SN1".
            var result = Gs1BarcodeParser.Parse($"]C101095011010209171725123110LOT-7{gs}3102001250{gs}21SN1");

            Assert.Equal(new[] { "01", "17", "10", "3102", "21" }, result.Keys.Select(k => k.ScannedAICode));
            Assert.Equal(new[] { "09501101020917", "251231", "LOT-7", "001250", "SN1" }, result.Values);
            Assert.Equal("3102 [NetWeight_Kilogram_Trade]", result.Keys.ElementAt(3).ToString());
        }

        [Fact]
        public void Gs1ParserGivesNothingForDataThatIsNotGs1_OrThrowsWhenAsked()
        {
            Assert.Empty(Gs1BarcodeParser.Parse("HELLO-123"));
            // The test expects an empty result, not a partial one, when the 01 field has only 8 of
            // its 14 digits.
            Assert.Empty(Gs1BarcodeParser.Parse("0109501101"));
            Assert.Empty(Gs1BarcodeParser.Parse("17ABCDEF"));
            // With the second argument true, "99" is expected to raise FormatException instead of
            // returning an empty result.
            Assert.Throws<FormatException>(() => Gs1BarcodeParser.Parse("99", true));
        }

        /// <summary>
        /// Counts StartAsync and StopAsync calls so a test can check that ConsoleRun calls each
        /// exactly once.
        /// </summary>
        private class ConsoleService : SquidHostedServiceBase
        {
            public int Started;
            public int Stopped;

            public override Task StartAsync(CancellationToken cancellationToken)
            {
                Started++;
                return Task.CompletedTask;
            }

            public override Task StopAsync(CancellationToken cancellationToken)
            {
                Stopped++;
                return Task.CompletedTask;
            }
        }

        private class FailingConsoleService : ConsoleService
        {
            private readonly bool _afterAwait;

            public FailingConsoleService(bool afterAwait)
            {
                _afterAwait = afterAwait;
            }

            /// <summary>
            /// With afterAwait false the exception is thrown before any task exists. With
            /// afterAwait true it surfaces only through the returned task, after Task.Yield.
            /// ConsoleRun must report both cases.
            /// </summary>
            public override Task StartAsync(CancellationToken cancellationToken) =>
                _afterAwait ? FailAfterAwaitAsync() : throw new InvalidOperationException("port in use");

            private static async Task FailAfterAwaitAsync()
            {
                await Task.Yield();
                throw new InvalidOperationException("port in use");
            }
        }

        [Fact]
        public void ConsoleRunThrowsAFailedStart_AtOnceOrAfterAnAwait()
        {
            var input = Console.In;
            // Empty input stops ConsoleRun from blocking on the real console if the start failure
            // were not propagated.
            Console.SetIn(new StringReader(""));
            try
            {
                foreach (var afterAwait in new[] { false, true })
                {
                    var run = Task.Run(() => new FailingConsoleService(afterAwait).ConsoleRun());
                    // Task.Wait wraps the failure in an AggregateException, so the start exception
                    // is read from InnerException.
                    var error = Assert.Throws<AggregateException>(() => run.Wait(10000));
                    Assert.IsType<InvalidOperationException>(error.InnerException);
                }
            }
            finally
            {
                Console.SetIn(input);
            }
        }

        [Fact]
        public void ConsoleRunStartsAndStopsOnALineWithQ()
        {
            var service = new ConsoleService();
            var input = Console.In;
            // "status" is read and the run goes on; the line "q" is expected to end the run, so
            // both counters are checked after the task completes.
            Console.SetIn(new StringReader("status\nq\n"));
            try
            {
                var run = Task.Run(() => service.ConsoleRun());
                Assert.True(run.Wait(10000));
                Assert.Equal(1, service.Started);
                Assert.Equal(1, service.Stopped);
            }
            finally
            {
                Console.SetIn(input);
            }
        }
    }
}
