// Stand-in for Caliburn.Micro 3.x (WPF), which is not served: only what Torrimex Print calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Starts the application: fills IoC and AssemblySource from the overrides, runs Configure, and
    /// hooks the Application's Startup, Exit and unhandled exceptions.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private bool _isInitialized;

        /// <summary>
        /// The running Application.
        /// </summary>
        protected Application Application { get; private set; }

        /// <summary>
        /// Runs once; a second call does nothing.
        /// </summary>
        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;
            AssemblySource.Instance.Clear();
            AssemblySource.Instance.AddRange(SelectAssemblies());
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
            Application = Application.Current;
            if (Application != null)
            {
                Application.Startup += OnStartup;
                Application.Exit += OnExit;
                Application.DispatcherUnhandledException += OnUnhandledException;
            }
            Configure();
        }

        /// <summary>
        /// Registers the services; called by Initialize.
        /// </summary>
        protected virtual void Configure()
        {
        }

        /// <summary>
        /// The assemblies that hold views: the entry assembly unless overridden.
        /// </summary>
        protected virtual IEnumerable<Assembly> SelectAssemblies()
        {
            var entry = Assembly.GetEntryAssembly();
            return entry == null ? Enumerable.Empty<Assembly>() : new[] { entry };
        }

        /// <summary>
        /// Resolves a service; with no container, a new instance (WindowManager for IWindowManager).
        /// </summary>
        protected virtual object GetInstance(Type service, string key)
        {
            if (service == typeof(IWindowManager))
            {
                service = typeof(WindowManager);
            }
            return Activator.CreateInstance(service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service) => new[] { Activator.CreateInstance(service) };

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        protected virtual void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Shows the view model of TViewModel from IoC as the main window.
        /// </summary>
        protected void DisplayRootViewFor<TViewModel>(IDictionary<string, object> settings = null)
            => DisplayRootViewFor(typeof(TViewModel), settings);

        protected void DisplayRootViewFor(Type viewModelType, IDictionary<string, object> settings = null)
            => IoC.Get<IWindowManager>().ShowWindow(IoC.GetInstance(viewModelType, null), null, settings);
    }
}
