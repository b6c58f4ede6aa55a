using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace PrinterApi.Tests
{
    /// <summary>
    /// The stand-in Torrimex server as its own process on a free 127.0.0.1 port; each test gets a
    /// print back end logged in to it.
    /// </summary>
    public class StandInServer : IAsyncLifetime
    {
        private Process _process;

        public string Address { get; private set; }

        public async Task InitializeAsync()
        {
            // bin/<Configuration>/net48 of this project -> the server's bin/<Configuration>/net10.0.
            var output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            var root = output.Parent.Parent.Parent.Parent.Parent.FullName;
            var dll = Path.Combine(root, "stubs", "TorrimexServer", "bin", output.Parent.Name, "net10.0", "TorrimexServer.dll");
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" 0") { UseShellExecute = false, RedirectStandardOutput = true });
            string line;
            while ((line = await _process.StandardOutput.ReadLineAsync()) != null && !line.StartsWith("Listening on "))
            {
            }

            Assert.NotNull(line);
            Address = line.Substring("Listening on ".Length).Trim();
        }

        /// <summary>
        /// A print back end of its own, with the admin user logged in to this server.
        /// </summary>
        public Task<PrintPipeline> PipelineAsync() => new PrintPipeline(Address).LoginAsync();

        public Task DisposeAsync()
        {
            if (_process != null && !_process.HasExited)
            {
                _process.Kill();
            }

            _process?.Dispose();
            return Task.CompletedTask;
        }
    }
}
