using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Log4Net.Glue;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Implementation;

namespace PrinterApi.Tests
{
    /// <summary>
    /// The print back end wired as the program wires it: job factory, template services, printer
    /// factory and one print manager per printer; state files get names unique to the run.
    /// </summary>
    public class PrintPipeline
    {
        private readonly string _run = Guid.NewGuid().ToString("N");

        static PrintPipeline()
        {
            // The printers and schedulers block pool threads (status probes wait on a connect for
            // up to 2 s); on a busy machine Mono adds pool threads too slowly for those waits.
            System.Threading.ThreadPool.SetMinThreads(64, 64);
        }

        public PrintPipeline()
        {
            var builder = new ContainerBuilder();
            builder.RegisterLog4NetLoggingService();
            Log = builder.Build().Resolve<ILogService>();
            Config = new LocalConfigService();
            var dependencies = new DependencyService(Config);
            var engines = new PrintEngineFactory(dependencies, Log);
            var templates = new TemplateServiceFactory(new BartenderTemplateService(engines, Config), new TorrimexPrinterTemplateService(engines, Config), dependencies, Config);
            Orders = new OrderProcessorService(null, State<TorrimexSetting>(), State<OrderPrintModel>(), Log, State<PrintedOrderItem>());
            Printers = State<PrinterSettingModel>();
            Jobs = new PrintJobFactory(engines, templates, dependencies, Config, Orders, Log, State<LabelReplicationConfig>());
            var printedTags = new TagPrintedPersistedMessageService(Config);
            Managers = new PrintManagerFactory(new TorrimexPrinterFactory(Printers, dependencies, Log), Jobs, () => new PrintJobScheduler(Orders, printedTags), Config, Orders);
        }

        public ILogService Log { get; }

        public LocalConfigService Config { get; }

        public OrderProcessorService Orders { get; }

        public StateMachine<PrinterSettingModel> Printers { get; }

        public PrintJobFactory Jobs { get; }

        public PrintManagerFactory Managers { get; }

        public StateMachine<T> State<T>() where T : class => new StateMachine<T>($"{typeof(T).Name}-{_run}.json", false);

        /// <summary>
        /// A native (JSON) label template file whose format prints the given fields.
        /// </summary>
        public static TemplateWithImage NativeTemplate(string formatString, params string[] fields)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".label");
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
            return new TemplateWithImage(path, PrintTemplateType.TorrimexNative, null, PrinterDriverType.Zebra);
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
    }

    /// <summary>
    /// A network label printer on 127.0.0.1: accepts connections and keeps all it receives.
    /// </summary>
    public sealed class PrinterListener : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly ConcurrentQueue<string> _received = new ConcurrentQueue<string>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        public PrinterListener()
        {
            _listener.Start();
            Task.Run(AcceptAsync);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public string Received => string.Concat(_received);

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

                _ = Task.Run(async () =>
                {
                    using (client)
                    using (var reader = new StreamReader(client.GetStream(), Encoding.UTF8))
                    {
                        var text = await reader.ReadToEndAsync();
                        if (text.Length > 0)
                        {
                            _received.Enqueue(text);
                        }
                    }
                });
            }
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
        }
    }
}
