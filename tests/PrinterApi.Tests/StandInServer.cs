using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging.Log4Net.Glue;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Glue;
using Xunit;

namespace PrinterApi.Tests
{
    /// <summary>
    /// The stand-in Torrimex server as its own process on a free 127.0.0.1 port, and a client
    /// container glued to it with the admin user logged in.
    /// </summary>
    public class StandInServer : IAsyncLifetime
    {
        private Process _process;

        public string Address { get; private set; }

        public IContainer Container { get; private set; }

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
            var builder = new ContainerBuilder();
            builder.RegisterLog4NetOutputter();
            builder.RegisterTorrimexLogService();
            builder.RegisterTorrimexRepos(typeof(Client.Tests.Shared.TestServerLocationService));
            Container = builder.Build();
            Container.Resolve<IServerLocationService>().SetServerLocation(Address);
            Assert.True(await Container.Resolve<IOnlineConnectivityService>().CheckOnlineNowAsync());
            Assert.True((await Container.Resolve<IAuthorizationService>().UserLogin("admin", "Torrimex1!")).Success);
        }

        public Task DisposeAsync()
        {
            Container?.Dispose();
            if (_process != null && !_process.HasExited)
            {
                _process.Kill();
            }

            _process?.Dispose();
            return Task.CompletedTask;
        }
    }
}
