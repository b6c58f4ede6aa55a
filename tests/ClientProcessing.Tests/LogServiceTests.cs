using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Model;
using Melvetor.Squid.Logging.OutputterBase;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Service;
using Torrimex.Common.Contract.Configs;
using Xunit;

namespace ClientProcessing.Tests
{
    [Collection("server")]
    public class LogServiceTests
    {
        private readonly ServerFixture _fixture;

        public LogServiceTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        private Task<bool> LoggedAsync(string message) =>
            Eventually.TrueAsync(async () => (await _fixture.Get<IErrorRepo>().QueryErrorLogs()).Any(e => e.Message == message));

        /// <summary>
        /// An error logged through the glued log service reaches the server's error log.
        /// </summary>
        [Fact]
        public async Task LoggedErrorReachesServer()
        {
            var message = "Printer jammed " + Guid.NewGuid();
            var sent = new TaskCompletionSource<MessageLoggedToApiEventArgs>();
            var logService = (TorrimexLogService)_fixture.Get<ILogService>();
            logService.OnMessageLoggedToApi += (s, e) => sent.TrySetResult(e);

            logService.LogMessage(message, ErrorLevel.Error, new InvalidOperationException("jam"));

            Assert.True(await LoggedAsync(message));
            await sent.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.False(logService.HasQueuedCallbackLogs);
        }

        /// <summary>
        /// The API callback: a level not sent to the API is dropped (true) without a request;
        /// Verbose is taken out of the levels; while signed out an entry stays queued (false)
        /// until it is a day old, then it is dropped.
        /// </summary>
        [Fact]
        public async Task ApiCallbackSendsKeepsOrDropsEntries()
        {
            using (var container = await _fixture.NewContainerAsync())
            {
                var config = new DefaultTorrimexLogServiceConfig { ErrorLevelsToLogToApi = { ErrorLevel.Verbose } };
                var outputter = new ListOutputter();
                new TorrimexLogService(config, outputter, container.Resolve<IErrorRepo>());
                Assert.DoesNotContain(ErrorLevel.Verbose, config.ErrorLevelsToLogToApi);

                Assert.True(await outputter.OnMessageLoggedCallback(new LoggedErrorMessage("debug only", ErrorLevel.Debug, null)));
                var fresh = new LoggedErrorMessage("signed out", ErrorLevel.Error, null);
                Assert.False(await outputter.OnMessageLoggedCallback(fresh));
                var stale = new LoggedErrorMessage("signed out long ago", ErrorLevel.Error, null) { UtcLogTime = DateTime.UtcNow.AddDays(-1).AddMinutes(-1) };
                Assert.True(await outputter.OnMessageLoggedCallback(stale));

                await container.Resolve<IAuthorizationService>().UserLogin("admin", ServerFixture.Password);
                Assert.True(await outputter.OnMessageLoggedCallback(fresh));
                Assert.True(await LoggedAsync("signed out"));
            }
        }

        /// <summary>
        /// An outputter that keeps nothing but queues for the callback, as the file outputters do.
        /// </summary>
        private class ListOutputter : CallbackOutputterBase
        {
            public ListOutputter() : base(null)
            {
            }

            public override string LogMessage(string message, ErrorLevel level, Exception e = null) => message;

            public override string GetLogFilePath() => null;

            public override string GetLogFileName() => null;

            public override void WriteDirectToLog(string message, ErrorLevel level)
            {
            }

            public override string FormatExceptionString(Exception e) => e?.ToString();
        }
    }
}
