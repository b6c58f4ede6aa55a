using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core;
using Client.Tests.Shared;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Log4Net.Glue;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Glue;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Glue;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Contract;
using Torrimex.Printer.State.Implementation;
using Xunit;

namespace PrinterApi.Tests
{
    /// <summary>
    /// The print back end composed as the program composes it (logging, the Torrimex repos and
    /// the 012 glue); only the server location and the state file names (unique to the run) are
    /// the tests' own.
    /// </summary>
    public class PrintPipeline : IDisposable
    {
        private readonly string _run = Guid.NewGuid().ToString("N");

        static PrintPipeline()
        {
            // The printers and schedulers block pool threads (status probes wait on a connect for
            // up to 2 s); on a busy machine Mono adds pool threads too slowly for those waits.
            System.Threading.ThreadPool.SetMinThreads(64, 64);
        }

        public PrintPipeline(string serverAddress = null)
        {
            var builder = new ContainerBuilder();
            builder.RegisterLog4NetLoggingService();
            builder.RegisterTorrimexRepos(typeof(TestServerLocationService));
            builder.RegisterPrinterApi();
            builder.RegisterGeneric(typeof(StateMachine<>)).As(typeof(IStateMachine<>)).SingleInstance()
                .WithParameter(new ResolvedParameter((p, c) => p.Name == "fileName",
                    (p, c) => $"{p.Member.DeclaringType.GetGenericArguments()[0].Name}-{_run}.json"));
            Container = builder.Build();
            Container.Resolve<IServerLocationService>().SetServerLocation(serverAddress);

            // A first run's settings, as the program's start gives them.
            State<TorrimexSetting>().AddStateEntryAsync(new TorrimexSetting()).Wait();
            State<BarcodeScannerSetting>().AddStateEntryAsync(new BarcodeScannerSetting()).Wait();
        }

        public IContainer Container { get; }

        public ILogService Log => Container.Resolve<ILogService>();

        public IStateMachine<PrinterSettingModel> Printers => State<PrinterSettingModel>();

        public IPrintJobFactory Jobs => Container.Resolve<IPrintJobFactory>();

        public IPrintSchedulerFactory Managers => Container.Resolve<IPrintSchedulerFactory>();

        public IStateMachine<T> State<T>() where T : class => Container.Resolve<IStateMachine<T>>();

        public TorrimexSetting Settings => State<TorrimexSetting>().GetStateCollection().First();

        /// <summary>
        /// Logs the admin user in to the stand-in server, as the login screen does, and makes its
        /// first place the printer's place (a setting).
        /// </summary>
        public async Task<PrintPipeline> LoginAsync()
        {
            Assert.True(await Container.Resolve<IOnlineConnectivityService>().CheckOnlineNowAsync());
            Assert.True((await Container.Resolve<IAuthorizationService>().UserLogin("admin", "Torrimex1!")).Success);
            Settings.PrinterPlaceId = (await Container.Resolve<IPlaceRepo>().QueryPlaces()).Items.First().Id;
            return this;
        }

        /// <summary>
        /// Stops the print queues and the after-print work with the container.
        /// </summary>
        public void Dispose()
        {
            Container.Dispose();
        }

        /// <summary>
        /// A printer's settings saved under a name unique to the test; a Zebra printer is reached
        /// over the network at the listener.
        /// </summary>
        public async Task<string> AddPrinterAsync(PrinterDriverType type, PrinterListener listener = null, string templatePath = null)
        {
            var printer = type + "-" + Guid.NewGuid().ToString("N");
            await Printers.AddStateEntryAsync(new PrinterSettingModel
            {
                Name = printer,
                PrinterType = type,
                PrinterCommsType = listener != null ? PrinterCommsType.Network : PrinterCommsType.Usb,
                PortConnectionString = listener != null ? "127.0.0.1:" + listener.Port : null,
                TemplatePath = templatePath
            });
            return printer;
        }

        /// <summary>
        /// Writes a native (JSON) label template file whose format prints the given fields and
        /// loads it as the program does (its thumbnail is rendered on first load).
        /// </summary>
        public TemplateWithImage NativeTemplate(string formatString, params string[] fields)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lfpt");
            File.WriteAllText(path, Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                Version = 1,
                TemplateType = "Zpl",
                Width = 400,
                Height = 200,
                Dpi = 203,
                FormatString = formatString,
                FormatProperties = fields
            }));
            return Container.Resolve<ITemplateServiceFactory>().LoadTemplate(path);
        }

        /// <summary>
        /// A print model of the server's first SKU (SKU-0001) with its substrings, as the print
        /// screens build it.
        /// </summary>
        public async Task<PrintModel> SkuModelAsync(PrintModelType type, string printer, TemplateWithImage template, int quantity)
        {
            var skus = Container.Resolve<ISkuRepo>();
            var sku = await skus.GetSku((await skus.QuerySkus()).Items.First(s => s.SkuNumber == "SKU-0001").Id);
            return new PrintModel
            {
                Id = Guid.NewGuid(),
                Name = sku.Name,
                Printer = printer,
                PrintType = type,
                PrintQuantity = quantity,
                SkuSummary = sku,
                PrintTemplate = template,
                PrintProperties = Container.Resolve<ISubStringService>().GetSubStringList(sku)
            };
        }

        /// <summary>
        /// Waits (up to a minute) until the condition holds.
        /// </summary>
        public static async Task<bool> EventuallyAsync(Func<Task<bool>> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (!await condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    return false;
                }

                await Task.Delay(200);
            }

            return true;
        }

        /// <summary>
        /// Queues the jobs on the printer's manager, runs it until its queue is empty (or the
        /// timeout), then pauses it.
        /// </summary>
        public async Task<int> PrintAsync(string printer, TimeSpan timeout, params IPrintJob[] jobs)
        {
            var manager = Managers.Create(printer);
            foreach (var job in jobs)
            {
                await manager.AddToPrintBufferAsync(job);
            }

            return await RunAsync(manager, timeout);
        }

        /// <summary>
        /// Runs the manager until its queue is empty (or the timeout), then pauses and disposes
        /// it; returns the jobs left.
        /// </summary>
        public async Task<int> RunAsync(IPrintManager manager, TimeSpan timeout)
        {
            manager.IsPaused = false;
            var run = manager.StartAsync();
            var deadline = DateTime.UtcNow + timeout;
            while (manager.GetPendingJobCount() > 0 && DateTime.UtcNow < deadline)
            {
                await Task.Delay(100);
            }

            var left = manager.GetPendingJobCount();
            await manager.PauseAsync();
            await run;
            ((IDisposable)manager).Dispose();
            return left;
        }

        /// <summary>
        /// The labels the mock printer wrote (to C:\MockPrinter\&lt;job&gt;.txt, a relative folder
        /// off Windows) that contain the text, once there are at least the expected number.
        /// </summary>
        public static async Task<string[]> MockPrintedAsync(string text, int expected)
        {
            var deadline = DateTime.UtcNow.AddSeconds(15);
            string[] printed;
            do
            {
                await Task.Delay(200);
                printed = Directory.Exists(@"C:\MockPrinter")
                    ? Directory.GetFiles(@"C:\MockPrinter").Select(File.ReadAllText).Where(t => t.Contains(text)).ToArray()
                    : new string[0];
            }
            while (printed.Length < expected && DateTime.UtcNow < deadline);

            return printed;
        }

        public static int CountOf(string text, string part)
        {
            return (text.Length - text.Replace(part, "").Length) / part.Length;
        }
    }

    /// <summary>
    /// A network label printer on 127.0.0.1: accepts connections and keeps all it receives. Given
    /// status answers, it answers each ~HS on its connection with the next one (the last one
    /// repeats); without them it never answers.
    /// </summary>
    public sealed class PrinterListener : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly ConcurrentQueue<string> _received = new ConcurrentQueue<string>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly string[] _statusAnswers;
        private int _statusQueries;

        public PrinterListener(params string[] statusAnswers)
        {
            _statusAnswers = statusAnswers;
            _listener.Start();
            Task.Run(AcceptAsync);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public string Received => string.Concat(_received);

        public int StatusQueries => _statusQueries;

        private async Task AcceptAsync()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => ServeAsync(client));
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var text = new StringBuilder();
                var buffer = new byte[4096];
                var answered = 0;
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    text.Append(Encoding.UTF8.GetString(buffer, 0, read));
                    var queries = (text.Length - text.ToString().Replace("~HS", "").Length) / 3;
                    for (; answered < queries; answered++)
                    {
                        Interlocked.Increment(ref _statusQueries);
                        if (_statusAnswers.Length > 0)
                        {
                            var answer = Encoding.UTF8.GetBytes(_statusAnswers[Math.Min(answered, _statusAnswers.Length - 1)]);
                            await stream.WriteAsync(answer, 0, answer.Length);
                        }
                    }
                }

                if (text.Length > 0)
                {
                    _received.Enqueue(text.ToString());
                }
            }
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
        }
    }
}
