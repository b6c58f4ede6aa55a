/*
 * Tests of the log4net-backed logging. The Autofac glue registers a log service and an outputter;
 * messages are checked in the log files, and a rolling appender is checked for removing its old
 * files. The LogIfError helpers are checked to swallow exceptions and report them. Failed work
 * must reach the outputter's logged-message callback, which is delivered from a queue. Results
 * that land on disk or in callbacks later are awaited by polling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Autofac;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Log4Net.Glue;
using Melvetor.Squid.Logging.Model;
using Melvetor.Squid.Logging.OutputterBase;
using Xunit;

namespace Foundation.Tests
{
    public class LoggingTests
    {
        /// <summary>
        /// Polls every 100 ms until the condition holds or the timeout passes, then checks once
        /// more, so a condition that becomes true at the last moment still counts.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var until = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition() && DateTime.Now < until)
            {
                Thread.Sleep(100);
            }
            return condition();
        }

        [Fact]
        public void MessageLoggedThroughGlueLandsInLogFile_AndOldFilesAreRemoved()
        {
            // The shipped log4net.config, as the glue registers it by default.
            var builder = new ContainerBuilder();
            builder.RegisterLog4NetLoggingService();
            using (var container = builder.Build())
            {
                var logService = container.Resolve<ILogService>();
                var marker = Guid.NewGuid().ToString();
                logService.LogMessage("boom " + marker, ErrorLevel.Error, new InvalidOperationException("inner cause"));

                // The value of GetLogFilePath is used as a directory, and every file in it is
                // read.
                var logDir = logService.GetLogFilePath();
                Assert.True(WaitFor(() => ReadAll(logDir).Contains(marker)));
                Assert.Contains("ERROR", ReadAll(logDir));
                Assert.Contains("inner cause", ReadAll(logDir));
            }

            // A rolling appender whose files older than DaysToKeep are removed, the others kept.
            var dir = Path.Combine(Path.GetTempPath(), "rolling-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            var old = Path.Combine(dir, "app20200101.txt");
            var recent = Path.Combine(dir, "app20200102.txt");
            File.WriteAllText(old, "old");
            File.WriteAllText(recent, "recent");
            File.SetCreationTime(old, DateTime.Now.AddDays(-10));
            File.SetCreationTime(recent, DateTime.Now.AddDays(-1));
            var config = Path.Combine(dir, "log4net.config");
            // Copies the shipped config, pointing the file into the temp folder and cutting days
            // to keep from 15 to 5. The file aged 10 days is then past the limit, and the one aged
            // 1 day is within it.
            File.WriteAllText(config, File.ReadAllText("log4net.config")
                .Replace("logs/log.txt", Path.Combine(dir, "app.txt"))
                .Replace("<daysToKeep value=\"15\" />", "<daysToKeep value=\"5\" />"));

            builder = new ContainerBuilder();
            builder.RegisterLog4NetOutputter(config);
            using (var container = builder.Build())
            {
                // Removal is awaited only after this first write through the new appender.
                container.Resolve<ILogOuttputer>().LogMessage("rolled", ErrorLevel.Info);
                Assert.True(WaitFor(() => !File.Exists(old)));
                Assert.True(File.Exists(recent));
            }
        }

        [Fact]
        public void FailedWorkIsLoggedNotThrown_AndReachesTheLoggedMessageCallback()
        {
            var builder = new ContainerBuilder();
            builder.RegisterLog4NetLoggingService();
            using (var container = builder.Build())
            {
                // The outputter is cast to CallbackOutputterBase to reach its callback and its
                // queue flag.
                var outputter = (CallbackOutputterBase)container.Resolve<ILogOuttputer>();
                var delivered = new List<LoggedErrorMessage>();
                outputter.OnMessageLoggedCallback = m => { lock (delivered) delivered.Add(m); return Task.FromResult(true); };
                var logService = container.Resolve<ILogService>();

                // LogIfError returns true when the work does not throw, and false, logging the
                // message, when it does.
                Assert.True(logService.LogIfError(() => { }, "never logged"));
                Assert.False(logService.LogIfError(() => throw new TimeoutException(), "work failed"));
                // ErrorLevel.Warning passed here arrives as ErrorLevel.Warn in the delivered
                // message.
                var result = logService.LogIfErrorWithResult<int>(() => throw new ArgumentException(), () => "func failed", ErrorLevel.Warning);
                Assert.True(result.HadError);
                Assert.IsType<ArgumentException>(result.Exception);
                Assert.Equal(42, logService.LogIfErrorWithResult(() => 42, "fine").ReturnValue);

                // Only the two failures are delivered; work that succeeds logs nothing.
                Assert.True(WaitFor(() => { lock (delivered) return delivered.Count == 2; }));
                Assert.Equal(typeof(TimeoutException), delivered.Single(m => m.Message == "work failed").ExceptionType);
                Assert.Equal(ErrorLevel.Warn, delivered.Single(m => m.Message == "func failed").ErrorLevel);
                // Callbacks are queued, so the test waits for the queue to drain before the
                // container is disposed.
                Assert.True(WaitFor(() => !outputter.HasQueuedCallbackLogs));
            }
        }

        private static string ReadAll(string dir)
        {
            var text = "";
            foreach (var file in Directory.GetFiles(dir))
            {
                // FileShare.ReadWrite lets the read succeed while the logger still has the file
                // open.
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                {
                    text += reader.ReadToEnd();
                }
            }
            return text;
        }
    }
}
