using System.Linq;
using System.Net.Http;
using Autofac;
using Autofac.Core;
using Microsoft.Extensions.DependencyInjection;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Printer.State.Contract;
using Torrimex.Printer.State.Implementation;

namespace Torrimex.Print.PrinterApi.Glue
{
    /// <summary>
    /// Registers the print back end as Torrimex Print composes it.
    /// </summary>
    public static class PrinterApiGlue
    {
        /// <summary>
        /// Registers each saved state (one file per type it holds), the services, factories and
        /// repos of the Implementation and Service namespaces (shared), a print job scheduler for
        /// each print manager, and the HTTP client factory of the cloud template downloads. Needs
        /// the logging service and the Torrimex repos registered.
        /// </summary>
        public static ContainerBuilder RegisterPrinterApi(this ContainerBuilder builder)
        {
            // Each saved state gets its own file, named after the type it holds.
            builder.RegisterGeneric(typeof(StateMachine<>)).As(typeof(IStateMachine<>)).SingleInstance()
                .WithParameter(new ResolvedParameter((p, c) => p.Name == "fileName",
                    (p, c) => p.Member.DeclaringType.GetGenericArguments()[0].Name + ".json"));

            // The printer back end: its services, factories and repos are shared; each print
            // manager gets its own scheduler.
            var suffixes = new[] { "Service", "Factory", "Repo", "Exporter", "Processor", "Watcher", "Provider", "Reader", "Engine", "Strategy", "Manager" };
            builder.RegisterAssemblyTypes(typeof(PrintJobFactory).Assembly)
                .Where(t => t.Namespace != null && (t.Namespace.EndsWith(".Implementation") || t.Namespace.EndsWith(".Service"))
                    && suffixes.Any(s => t.Name.EndsWith(s)) && t != typeof(PrintManager))
                .AsSelf().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<PrintJobScheduler>().As<IPrintJobScheduler>().InstancePerDependency();

            // The HTTP clients that download the cloud label templates.
            builder.Register(c => new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>())
                .As<IHttpClientFactory>().SingleInstance();
            return builder;
        }
    }
}
