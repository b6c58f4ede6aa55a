/*
 * Tests of the plugin loading path. A JSON config file names DLLs and class names, and the
 * registration service reads it and loads the assemblies into an Autofac builder. A factory
 * resolved from the built container then yields instances of the plugin interface. The generic
 * base classes are bound to ISerialiserService through empty subclasses. Entries whose class is
 * not found, and a config file that does not exist, give no plugins rather than an error.
 */
using System.IO;
using System.Linq;
using Autofac;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging;
using Melvetor.Squid.Logging.Contract;
using Torrimex.Common.Plugins;
using Xunit;

// Loading the plugin assembly while Dynamic LINQ probes for its optional assemblies on another
// thread can fail in the runtime's loader, so this project's tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Common.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// These three subclasses exist only to close the generic bases over ISerialiserService, so
        /// Autofac can build the factory through its constructor.
        /// </summary>
        public class SerialiserPluginRegistration : TorrimexPluginRegistrationBase
        {
        }

        public class SerialiserPluginRegistrationService : TorrimexPluginRegistrationServiceBase<SerialiserPluginRegistration>
        {
            public SerialiserPluginRegistrationService(TorrimexPluginRegistrationServiceConfig config) : base(config)
            {
            }
        }

        public class SerialiserPluginFactory : TorrimexPluginFactoryBase<SerialiserPluginRegistration, ISerialiserService>
        {
            public SerialiserPluginFactory(ILifetimeScope container, SerialiserPluginRegistrationService registrations, ILogService logService)
                : base(container, registrations, logService)
            {
            }
        }

        /// <summary>
        /// A log outputter that writes nowhere and returns the message, so the log service can be
        /// built without files.
        /// </summary>
        private class NullOutputter : ILogOuttputer
        {
            public string LogMessage(string message, ErrorLevel level = ErrorLevel.Info, System.Exception exception = null) => message;
            public string GetLogFilePath() => null;
            public string GetLogFileName() => null;
            public string FormatExceptionString(System.Exception e) => e.Message;
            public System.Func<Melvetor.Squid.Logging.Model.LoggedErrorMessage, System.Threading.Tasks.Task<bool>> OnMessageLoggedCallback { get; set; }
        }

        [Fact]
        public void APluginNamedInTheConfigFileIsLoadedAndResolvedThroughAutofac()
        {
            // The plugin assembly is a built library beside the tests; a second entry names a
            // class that is not there and is left out.
            var dll = Path.GetFullPath("Melvetor.Squid.dll");
            // A unique temp file keeps test runs from sharing a config.
            var configFile = Path.Combine(Path.GetTempPath(), $"plugins-{System.Guid.NewGuid()}.json");
            File.WriteAllText(configFile, Newtonsoft.Json.JsonConvert.SerializeObject(new[]
            {
                new { DllFilePath = dll, ClassName = "Melvetor.Squid.Services.NewtonsoftSerialiserService" },
                new { DllFilePath = dll, ClassName = "Melvetor.Squid.Services.NoSuchService" }
            }));

            var registrations = new SerialiserPluginRegistrationService(new TorrimexPluginRegistrationServiceConfig { PluginConfigFile = configFile });
            var builder = new ContainerBuilder();
            // Reads the config and loads the assembly into the builder, which must happen before
            // Build.
            registrations.RegisterPlugins(builder);
            builder.RegisterInstance(registrations);
            builder.RegisterInstance(new MelvetorLogService(new NullOutputter())).As<ILogService>();
            builder.RegisterType<SerialiserPluginFactory>();

            using (var container = builder.Build())
            {
                // Both entries count as registrations, even the one whose class is not in the
                // assembly.
                Assert.Equal(2, registrations.GetPluginRegistrations().Count);
                Assert.NotNull(registrations.GetLoadedAssembly(dll));

                // Only the class that exists yields a plugin.
                var plugin = Assert.Single(container.Resolve<SerialiserPluginFactory>().GetPlugins());
                // Spaces are removed, so only the JSON content is compared and not its formatting.
                Assert.Equal("[1,2]", plugin.Serialise(new[] { 1, 2 }).Replace(" ", ""));
            }
        }

        [Fact]
        public void AMissingConfigFileGivesNoPlugins()
        {
            var registrations = new SerialiserPluginRegistrationService(new TorrimexPluginRegistrationServiceConfig { PluginConfigFile = "no-such-plugins.json" });
            // A null container is passed; with no registrations, GetPlugins still returns an empty
            // list.
            var factory = new SerialiserPluginFactory(null, registrations, new MelvetorLogService(new NullOutputter()));

            Assert.Empty(registrations.GetPluginRegistrations());
            Assert.Empty(factory.GetPlugins());
        }
    }
}
