/*
 * Provides shared helpers for the tests: a log outputter that keeps messages in memory, a log
 * service built on it, a free loopback port finder and a polling wait.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Model;

namespace Squid.Tests
{
    /// <summary>
    /// Keeps what is logged, for the log service the parts are given.
    /// </summary>
    public class ListOutputter : ILogOuttputer
    {
        /// <summary>
        /// A concurrent queue, because messages may be logged from socket threads while a test
        /// reads them.
        /// </summary>
        public ConcurrentQueue<string> Messages { get; } = new ConcurrentQueue<string>();

        public string LogMessage(string message, ErrorLevel level = ErrorLevel.Info, Exception e = null)
        {
            // A null exception adds nothing after the message.
            Messages.Enqueue($"{level}: {message} {e}");
            return message;
        }

        public string GetLogFilePath() => "";
        public string GetLogFileName() => "";
        public string FormatExceptionString(Exception e) => e?.ToString();
        public Func<LoggedErrorMessage, Task<bool>> OnMessageLoggedCallback { get; set; }
    }

    public static class TestSupport
    {
        public static ILogService NewLog() => new MelvetorLogService(new ListOutputter());

        public static int FreeTcpPort()
        {
            // Port 0 asks the system for any free port, which is read back before the listener is
            // stopped.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var until = DateTime.Now.AddMilliseconds(timeoutMs);
            // The condition is checked every 50 ms until it holds or the timeout, 10 seconds by
            // default, passes.
            while (!condition() && DateTime.Now < until)
            {
                Thread.Sleep(50);
            }

            // The final check lets a condition that turns true right at the deadline still pass.
            return condition();
        }
    }
}
