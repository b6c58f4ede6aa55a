/*
 * Starts the WPF application: Configure registers the window manager, event aggregator, logging,
 * repositories, printer API, view models and factories in one Autofac container, and the overrides
 * below route Caliburn's lookups to it. On startup it makes sure a default setting and scanner
 * setting exist, then shows the login screen; on exit it disposes the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Autofac;
using Caliburn.Micro;
using Melvetor.Squid.Logging.Log4Net.Glue;
using Torrimex.Client.Glue;
using Torrimex.Print.PrinterApi.Glue;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Ioc;
using Torrimex.Print.Wpf.Services;
using Torrimex.Print.Wpf.ViewModels;
using Torrimex.Printer.State.Contract;

namespace Torrimex.Print.Wpf
{
    /// <summary>
    /// Builds the Autofac container, hands Caliburn's IoC to it and shows the login window.
    /// </summary>
    public class AppBootstrapper : BootstrapperBase
    {
        /// <summary>
        /// Built in Configure and used by every lookup below, so nothing may resolve before
        /// Initialize has run.
        /// </summary>
        private IContainer _container;

        public AppBootstrapper()
        {
            // Initialize is what makes Caliburn call Configure and the other overrides, so it must
            // run when the bootstrapper is created.
            Initialize();
        }

        protected override void Configure()
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<WindowManager>().As<IWindowManager>().SingleInstance();
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
            builder.RegisterLog4NetLoggingService();
            builder.RegisterTorrimexRepos(typeof(AppConfigServerLocationService));
            builder.RegisterPrinterApi();

            // The screens: one of each, as the menu shares them; wizards and dialogs are built by
            // the factories with their runtime data.
            var perUse = new[] { "SelectDialogViewModel", "ReconnectViewModel", "QueryDefinitionViewModel", "PrinterTemplateSelectionViewModel",
                "CustomFormatBuilderViewModel", "ImportTemplateViewModel", "ExportTemplateViewModel" };
            // Every concrete type ending in ViewModel outside a Wizard namespace and not on the
            // list above is shared for the container's lifetime.
            builder.RegisterAssemblyTypes(typeof(AppBootstrapper).Assembly)
                .Where(t => t.Name.EndsWith("ViewModel") && !t.IsAbstract && !t.Namespace.Contains("Wizard") && !perUse.Contains(t.Name))
                .AsSelf().SingleInstance();
            // The exact complement of the previous filter, so each of these types is resolved
            // afresh on every request and no view model is registered twice.
            builder.RegisterAssemblyTypes(typeof(AppBootstrapper).Assembly)
                .Where(t => t.Name.EndsWith("ViewModel") && !t.IsAbstract && (t.Namespace.Contains("Wizard") || perUse.Contains(t.Name)))
                .AsSelf().InstancePerDependency();
            builder.RegisterType<Model.FastTagModel>().AsSelf().InstancePerDependency();
            // Registered under its interfaces only, so callers reach it through those interfaces.
            builder.RegisterType<ViewModelFactory>().AsImplementedInterfaces().SingleInstance();
            _container = builder.Build();
        }

        protected override IEnumerable<Assembly> SelectAssemblies() => new[] { typeof(AppBootstrapper).Assembly };

        /// <summary>
        /// The key is ignored, so lookups go by type alone.
        /// </summary>
        protected override object GetInstance(Type service, string key) => _container.Resolve(service);

        /// <summary>
        /// Resolving IEnumerable of the service returns every registration for it, and an empty
        /// sequence when there is none.
        /// </summary>
        protected override IEnumerable<object> GetAllInstances(Type service)
            => (IEnumerable<object>)_container.Resolve(typeof(IEnumerable<>).MakeGenericType(service));

        /// <summary>
        /// Fills only settable properties the container can resolve on an object it did not create.
        /// </summary>
        protected override void BuildUp(object instance) => _container.InjectProperties(instance);

        protected override async void OnStartup(object sender, StartupEventArgs e)
        {
            // Many screens read the first saved setting and scanner setting: a first run gets
            // default ones.
            var settings = _container.Resolve<IStateMachine<TorrimexSetting>>();
            // Both checks finish before the login screen is shown, so every screen can rely on at
            // least one setting and one scanner setting being present.
            if (!(await settings.GetStateCollectionAsync()).Any())
            {
                await settings.AddStateEntryAsync(new TorrimexSetting());
            }
            var scanners = _container.Resolve<IStateMachine<BarcodeScannerSetting>>();
            if (!(await scanners.GetStateCollectionAsync()).Any())
            {
                await scanners.AddStateEntryAsync(new BarcodeScannerSetting());
            }
            DisplayRootViewFor<LoginViewModel>();
        }

        /// <summary>
        /// Disposing the container disposes the shared instances it created.
        /// </summary>
        protected override void OnExit(object sender, EventArgs e) => _container.Dispose();
    }
}
