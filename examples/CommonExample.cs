/*
 * Runs three independent demonstrations in order. First, the registration service reads
 * plugins.json and registers the listed assemblies into an Autofac builder. The factory then
 * builds exactly one ISerialiserService from them, which serialises an anonymous object. Next, a
 * password is hashed with a fresh salt and re-hashed with that salt, once for the same text and
 * once for text differing only in letter case. Last, a second container holding a console logger
 * and a handler becomes the static DomainEvents dispatcher, an event is raised, and the method
 * waits up to five seconds for the handler to signal.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Logging.Log4Net.Glue;
using Navigator.SharedKernel;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.Events.DomainEvents;
using Navigator.SharedKernel.Events.NotificationEvents;
using Navigator.SharedKernel.GlobalHelpers;
using Navigator.SharedKernel.Interfaces;
using Torrimex.Common.Plugins;

namespace Examples
{
    /// <summary>
    /// Torrimex.Common and Navigator.SharedKernel: a plugin named in plugins.json loaded and
    /// resolved, a password hashed and verified, and a domain event dispatched to its handler.
    /// </summary>
    public static class CommonExample
    {
        /// <summary>
        /// One entry of plugins.json: the DLL and the class to load from it.
        /// </summary>
        public class SerialiserPluginRegistration : TorrimexPluginRegistrationBase
        {
        }

        /// <summary>
        /// Reads the serialiser plugins' JSON config and loads their assemblies.
        /// </summary>
        public class SerialiserPluginRegistrationService : TorrimexPluginRegistrationServiceBase<SerialiserPluginRegistration>
        {
            public SerialiserPluginRegistrationService(TorrimexPluginRegistrationServiceConfig config) : base(config)
            {
            }
        }

        /// <summary>
        /// Builds the loaded serialiser plugins through Autofac.
        /// </summary>
        public class SerialiserPluginFactory : TorrimexPluginFactoryBase<SerialiserPluginRegistration, ISerialiserService>
        {
            public SerialiserPluginFactory(ILifetimeScope container, SerialiserPluginRegistrationService registrations, ILogService logService)
                : base(container, registrations, logService)
            {
            }
        }

        /// <summary>
        /// Handles item moves; the dispatcher runs it on its own thread.
        /// </summary>
        private class ItemMovedHandler : IHandle<ItemPlaceUpdatedNotificationEvent>
        {
            /// <summary>
            /// Lets RunAsync await a handler that runs elsewhere; TrySetResult means a second
            /// delivery does not throw.
            /// </summary>
            public TaskCompletionSource<bool> Handled { get; } = new TaskCompletionSource<bool>();

            public Task Handle(IDomainEvent domainEvent)
            {
                // The cast holds because this handler is registered only for
                // ItemPlaceUpdatedNotificationEvent.
                Console.WriteLine($"  handler got {domainEvent.GetType().Name} for item {((ItemPlaceUpdatedNotificationEvent)domainEvent).ItemId}");
                Handled.TrySetResult(true);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// The shared kernel's logger, writing to the console.
        /// </summary>
        private class ConsoleLogger : ILogger
        {
            /// <summary>
            /// Every overload ignores organisationId and writes only text to the console.
            /// </summary>
            public void Log(string message) => Console.WriteLine("  log: " + message);
            public void Log(Exception exception, Guid? organisationId) => Console.WriteLine("  log: " + exception.Message);
            public void Log(string message, Exception exception, Guid? organisationId) => Console.WriteLine($"  log: {message} {exception.Message}");
            public void Log(string message, LogErrorLevel level, Guid? organisationId) => Console.WriteLine($"  log ({level}): {message}");
            public void Log(string message, LogErrorLevel level, Exception exception, Guid? organisationId) => Console.WriteLine($"  log ({level}): {message} {exception.Message}");
        }

        public static async Task RunAsync()
        {
            var registrations = new SerialiserPluginRegistrationService(new TorrimexPluginRegistrationServiceConfig { PluginConfigFile = "plugins.json" });
            var builder = new ContainerBuilder();
            builder.RegisterLog4NetLoggingService();
            // Plugins must be registered before Build, because an Autofac container takes no
            // registrations afterwards.
            registrations.RegisterPlugins(builder);
            // The factory's constructor asks for SerialiserPluginRegistrationService, and this
            // instance gives it the one that already loaded plugins.json.
            builder.RegisterInstance(registrations);
            builder.RegisterType<SerialiserPluginFactory>();
            using (var container = builder.Build())
            {
                // Single throws unless there is exactly one registration and one plugin, so the
                // example relies on plugins.json naming one serialiser.
                var registration = registrations.GetPluginRegistrations().Single();
                var plugin = container.Resolve<SerialiserPluginFactory>().GetPlugins().Single();
                Console.WriteLine($"Plugin {registration.ClassName} from {registration.DllFilePath}");
                Console.WriteLine($"  serialises new {{ Sku = \"SKU-0001\", Quantity = 2 }} as {plugin.Serialise(new { Sku = "SKU-0001", Quantity = 2 })}");
            }

            var stored = PasswordHelper.GetSHA512HashWithSalt("Corr3ct#Horse");
            // Only prefixes are printed, and the Substring calls assume the salt has at least 12
            // characters and the hash at least 24.
            Console.WriteLine($"Password hashed with salt {stored.Salt.Substring(0, 12)}...: {stored.Password.Substring(0, 24)}...");
            // Verification recomputes the hash from the candidate and the stored salt, then
            // compares strings. The next line changes only the letter case.
            Console.WriteLine($"  'Corr3ct#Horse' verifies: {PasswordHelper.GetSHA512Password("Corr3ct#Horse", stored.Salt) == stored.Password}");
            Console.WriteLine($"  'corr3ct#horse' verifies: {PasswordHelper.GetSHA512Password("corr3ct#horse", stored.Salt) == stored.Password}");

            var handler = new ItemMovedHandler();
            var eventBuilder = new ContainerBuilder();
            eventBuilder.RegisterType<ConsoleLogger>().As<ILogger>();
            eventBuilder.RegisterInstance(handler).As<IHandle<ItemPlaceUpdatedNotificationEvent>>();
            // DomainEvents.Dispatcher is static, so this container serves every later Raise in the
            // process, not just this one.
            DomainEvents.Dispatcher = new AutofacEventContainer(eventBuilder.Build());
            Console.WriteLine("Raising ItemPlaceUpdatedNotificationEvent:");
            var queued = await DomainEvents.Raise(new ItemPlaceUpdatedNotificationEvent(Guid.NewGuid(), Guid.NewGuid(), null, SourceType.Handheld) { ItemId = Guid.NewGuid() });
            // WaitAsync throws TimeoutException if the handler has not signalled within five
            // seconds.
            Console.WriteLine($"  queued: {queued}, handled: {await handler.Handled.Task.WaitAsync(TimeSpan.FromSeconds(5))}");
        }
    }
}
