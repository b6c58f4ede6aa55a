using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Examples
{
    /// <summary>
    /// One short example per library, chosen by the first argument:
    /// dotnet run --project examples -- &lt;name&gt; [arguments].
    /// </summary>
    public static class Program
    {
        private static readonly Dictionary<string, Func<string[], Task>> Examples = new Dictionary<string, Func<string[], Task>>
        {
            ["state"] = args => StateExample.RunAsync(),
            ["encoder"] = args => EncoderExample.RunAsync(),
            ["squid"] = args => SquidExample.RunAsync(),
            ["logging"] = args => LoggingExample.RunAsync(),
            ["messaging"] = args => MessagingExample.RunAsync(),
            ["hardware"] = args => HardwareExample.RunAsync(),
            ["common"] = args => CommonExample.RunAsync(),
            ["client"] = ClientExample.RunAsync,
        };

        public static async Task<int> Main(string[] args)
        {
            if (args.Length == 0 || !Examples.TryGetValue(args[0], out var example))
            {
                Console.WriteLine("Usage: dotnet run --project examples -- <" + string.Join("|", Examples.Keys) + "> [arguments]");
                return 1;
            }

            // Files the libraries write beside the program (state, logs) stay in the build output.
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            await example(args[1..]);
            return 0;
        }

        /// <summary>
        /// A free TCP port on 127.0.0.1, for the examples' local servers.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
