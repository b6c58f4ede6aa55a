/*
 * Supplies what the hardware and printer tests lean on: a MelvetorLogService writing to an
 * in-memory outputter, a port number to bind, a polling wait, and a JSON POST that fails the
 * calling test on any status other than OK. Alongside are a licence service that always answers
 * false and a battery provider whose state the test sets and which raises BatteryChanged on each
 * change.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Hardware.Contract.Services;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Lite.Utilities;
using Melvetor.Squid.Logging;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Model;
using Xunit;

namespace Hardware.Tests
{
    /// <summary>
    /// Shared helpers: a log service whose entries are kept in memory, free local ports, waiting,
    /// and posting JSON to a simulator's control server on 127.0.0.1.
    /// </summary>
    internal static class TestSupport
    {
        public static ILogService NewLog()
        {
            return new MelvetorLogService(new MemoryOutputter());
        }

        /// <summary>
        /// Starting on port 0 lets the system choose an unused TCP port. The listener is stopped
        /// before returning so the caller can bind that number itself.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The condition is polled every 20 ms until it holds or timeoutMs passes. One more call
        /// after the loop decides the result, so a condition that turns true at the deadline still
        /// counts. The condition may run many times, so any side effect in it repeats; the UDP
        /// test's send relies on this.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 5000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition() && DateTime.UtcNow < until)
            {
                Thread.Sleep(20);
            }
            return condition();
        }

        /// <summary>
        /// The status is asserted before the body is read, so a failed request stops the test here
        /// instead of returning an error body.
        /// </summary>
        public static async Task<string> PostJsonAsync(int port, string route, object body)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
            {
                var content = new StringContent(NewtonsoftSerialiser.Current.SerializeObject(body), Encoding.UTF8, "application/json");
                var response = await client.PostAsync($"http://127.0.0.1:{port}/{route}", content);
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                return await response.Content.ReadAsStringAsync();
            }
        }

        private class MemoryOutputter : ILogOuttputer
        {
            public readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
            public Func<LoggedErrorMessage, Task<bool>> OnMessageLoggedCallback { get; set; }
            /// <summary>
            /// Each line is stored with its level prefixed, as in "Info: started", and the message
            /// is returned unchanged.
            /// </summary>
            public string LogMessage(string message, ErrorLevel level = ErrorLevel.Info, Exception e = null)
            {
                Lines.Enqueue(level + ": " + message);
                return message;
            }
            public string GetLogFilePath() => "";
            public string GetLogFileName() => "";
            public string FormatExceptionString(Exception e) => e?.ToString();
        }
    }

    /// <summary>
    /// A licence service that refuses, for the reader's unlicensed path.
    /// </summary>
    internal class NoLicenseService : ILicenseService
    {
        public bool IsDeviceLicensed() => false;
    }

    /// <summary>
    /// A battery whose charge and power source the test sets.
    /// </summary>
    internal class TestBatteryStateProvider : IBatteryStateProvider
    {
        /// <summary>
        /// Starts at 80 percent, discharging on battery, until Set is called.
        /// </summary>
        public int RemainingChargePercent { get; private set; } = 80;
        public BatteryStatus Status { get; private set; } = BatteryStatus.Discharging;
        public PowerSource PowerSource { get; private set; } = PowerSource.Battery;
        public event BatteryStateChangedEventHandler BatteryChanged;

        /// <summary>
        /// Set changes only charge and source. The event carries the current Status unchanged, with
        /// the same values just set on the properties.
        /// </summary>
        public void Set(int percent, PowerSource source)
        {
            RemainingChargePercent = percent;
            PowerSource = source;
            BatteryChanged?.Invoke(this, new BatteryStateChangedEventArgs { RemainingChargePercent = percent, PowerSource = source, Status = Status });
        }

        public void Dispose()
        {
        }
    }
}
