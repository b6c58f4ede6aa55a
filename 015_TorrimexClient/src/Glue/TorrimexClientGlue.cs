using System;
using System.Collections.Generic;
using System.Reflection;
using Autofac;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Helpers;
using Torrimex.Client.Repo;
using Torrimex.Client.Service;
using Torrimex.Common.Contract.Configs;
using Melvetor.Squid.Contract.Configs;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Services;

namespace Torrimex.Client.Glue
{
    /// <summary>
    /// Extension methods that register this client's services, repos and configs with an Autofac
    /// ContainerBuilder. Almost every registration uses PreserveExistingDefaults, so a registration
    /// the caller made earlier for the same service wins over the one made here.
    /// </summary>
    public static class TorrimexClientGlue
    {
        /// <summary>
        /// Returns a function that formats an exception into a string, or null when no exception is given.
        /// </summary>
        public static Func<Exception, string> TorrimexExceptionStringFormatter()
        {
            // The returned delegate holds no state, so one instance can be shared and called from
            // any thread.
            return (e) =>
            {
                // A null exception yields null rather than an empty string, so callers can tell
                // there was nothing to format.
                if (e == null)
                {
                    return null;
                }
                return ExceptionFormatter.CreateTorrimexExceptionString(e);
            };
        }

        /// <summary>
        /// The Torrimex Client nugets are using Autofac to do dependancy injection.
        /// This NuGet has a bunch of helper functions to register the required classes with the Autofac container.
        /// This function will register the TorrimexLogService that implements ILogService.
        /// To share the same instance of the TorrimexLogService please use the ILogService type when resolving and passing to other the instances
        /// e.g cotainer.Resolve&lt;ILogService&gt;
        /// </summary>
        /// <param name="builder">The ContainerBuilder that will be used to create the Autofac container.</param>
        /// <param name="logErrorsToApi">Should all errors be logged to the API. Defaults to true</param>
        /// <param name="errorLevelsToLogToApi">Specify which levels of errors should be logged to the API.</param>
        /// <returns></returns>
        public static ContainerBuilder RegisterTorrimexLogService(this ContainerBuilder builder, bool logErrorsToApi = true, List<ErrorLevel> errorLevelsToLogToApi = null)
        {
            // create config
            var config = new DefaultTorrimexLogServiceConfig
            {
                LogErrorsToApi = logErrorsToApi,
            };

            // When no list is given, the config keeps its own default set of levels. A list with
            // repeated levels collapses to one entry per level in the set.
            if (errorLevelsToLogToApi != null)
            {
                config.ErrorLevelsToLogToApi = new HashSet<ErrorLevel>(errorLevelsToLogToApi);
            }

            // The config is registered before the log service so that TorrimexLogService can
            // resolve ITorrimexLogServiceConfig from the container.
            builder.RegisterInstance(config)
                .As<ITorrimexLogServiceConfig>()
                .SingleInstance()
                .PreserveExistingDefaults();

            // It is a single instance, so every consumer resolving ILogService shares the same
            // logger and config.
            builder.RegisterType<TorrimexLogService>()
                .As<ILogService>()
                .SingleInstance()
                .PreserveExistingDefaults();


            return builder;
        }

        /// <summary>
        /// The Torrimex Client nugets are using Autofac to do dependancy injection.
        /// This NuGet has a bunch of helper functions to register the required classes with the Autofac container.
        /// This function can be used to include all the services and repos in this assembly. This function should be called once when setting up the container.
        /// </summary>
        /// <param name="builder">The ContainerBuilder that will be used to create the Autofac container.</param>
        public static ContainerBuilder RegisterTorrimexRepos(this ContainerBuilder builder, Type serverLocationServiceType, Type httpClientHandlerFactoryType = null, Type onlineConnectivityServiceConfigType = null, Type serialiserType = null)
        {
            // This public overload always passes offlineAuth as false, so AuthorizationService is
            // built without the offline-backed repo.
            return RegisterTorrimexRepos(builder, serverLocationServiceType, httpClientHandlerFactoryType, onlineConnectivityServiceConfigType, serialiserType, false);
        }

        /// <summary>
        /// This shared worker is used by every public overload. offlineAuth only selects which
        /// AuthorizationService constructor Autofac uses.
        /// </summary>
        private static ContainerBuilder RegisterTorrimexRepos(this ContainerBuilder builder, Type serverLocationServiceType, Type httpClientHandlerFactoryType = null, Type onlineConnectivityServiceConfigType = null, Type serialiserType = null, bool offlineAuth = false)
        {
            if (httpClientHandlerFactoryType != null)
            {
                builder.RegisterType(httpClientHandlerFactoryType)
                    .As<IHttpClientHandlerFactory>()
                    .SingleInstance()
                    .PreserveExistingDefaults();
            }
            else
            {
                builder.RegisterType<HttpClientHandlerFactory>()
                    .As<IHttpClientHandlerFactory>()
                    .SingleInstance()
                    .PreserveExistingDefaults();
            }

            // It has no SingleInstance, so each resolve gets a new transferer, unlike the other
            // services here.
            builder.RegisterType<SimpleHttpTransferer>()
                .As<IHttpTransferer>()
                .PreserveExistingDefaults();

            // The repos take the transferer config for their request timeout.
            builder.RegisterType<DefaultHttpTransfererConfig>()
                .As<IHttpTransfererConfig>()
                .SingleInstance()
                .PreserveExistingDefaults();

            builder.RegisterType<PermissionService>()
                .As<IPermissionService>()
                .SingleInstance()
                .PreserveExistingDefaults();

            builder.RegisterType<AuthorisedHttpConfigService>()
                .As<IAuthorisedHttpTransferConfigService>()
                .SingleInstance()
                .PreserveExistingDefaults();

            // UsingConstructor pins the constructor, so Autofac will not pick one on its own.
            // Online-only setups therefore never need IOfflineBackedAuthenticationRepo to be
            // resolvable.
            if (!offlineAuth)
            {
                builder.RegisterType<AuthorizationService>()
                    .UsingConstructor(
                        typeof(IAuthenticationRepo),
                        typeof(IAuthorisedHttpTransferConfigService),
                        typeof(ITorrimexOnlineConnectivityService),
                        typeof(ILogService))
                    .As<IAuthorizationService>()
                    .SingleInstance()
                    .PreserveExistingDefaults();
            }
            else
            {
                // In offline mode the constructor needs IOfflineBackedAuthenticationRepo. That
                // repo must come from the assembly scan below or from the caller, or resolving
                // IAuthorizationService fails.
                builder.RegisterType<AuthorizationService>()
                    .UsingConstructor(
                        typeof(IAuthenticationRepo),
                        typeof(IOfflineBackedAuthenticationRepo),
                        typeof(IAuthorisedHttpTransferConfigService),
                        typeof(ITorrimexOnlineConnectivityService),
                        typeof(ILogService))
                    .As<IAuthorizationService>()
                    .SingleInstance()
                    .PreserveExistingDefaults();
            }

            if (onlineConnectivityServiceConfigType != null)
            {
                builder.RegisterType(onlineConnectivityServiceConfigType)
                    .As<IOnlineConnectivityServiceConfig>()
                    .SingleInstance()
                    .PreserveExistingDefaults();
            }
            else
            {
                builder.RegisterType<DefaultTorrimexOnlineConnectivityServiceConfig>()
                    .As<IOnlineConnectivityServiceConfig>()
                    .SingleInstance()
                    .PreserveExistingDefaults();
            }

            // One singleton is exposed under both interfaces, so the Torrimex-specific and generic
            // connectivity consumers see the same state.
            builder.RegisterType<TorrimexOnlineConnectivityService>()
                .As<ITorrimexOnlineConnectivityService>()
                .As<IOnlineConnectivityService>()
                .SingleInstance()
                .PreserveExistingDefaults();

            // There is no fallback here. If null is passed, IServerLocationService must be
            // registered elsewhere before anything that depends on it is resolved.
            if (serverLocationServiceType != null)
            {
                builder.RegisterType(serverLocationServiceType)
                    .As<IServerLocationService>()
                    .SingleInstance()
                    .PreserveExistingDefaults();
            }

            if (serialiserType != null)
            {
                builder.RegisterType(serialiserType)
                    .As<ISerialiserService>()
                    .SingleInstance()
                    .PreserveExistingDefaults();
            }
            else
            {
                builder.RegisterType<NewtonsoftSerialiserService>()
                    .As<ISerialiserService>()
                    .SingleInstance()
                    .PreserveExistingDefaults();
            }

            //register all repos
            var asm = Assembly.GetAssembly(typeof(ItemRepo));

            // Every type in this assembly whose name ends in "Repo" is registered as all of its
            // interfaces, as singletons. These registrations omit PreserveExistingDefaults, so
            // they override earlier caller registrations of the same interfaces. A new class named
            // with that suffix is picked up automatically.
            builder.RegisterAssemblyTypes(asm)
                .Where(type => type.Name.EndsWith("Repo"))
                .AsImplementedInterfaces()
                .SingleInstance();

            return builder;
        }

        /// <summary>
        ///     The Melvetor Squid nugets are using Autofac to do dependancy injection.
        ///     This NuGet has a bunch of helper functions to register the required classes with the Autofac container.
        ///     This function can be used to include all the services and repos in this assembly. This function should be called
        ///     once when setting up the container.
        /// </summary>
        /// <param name="builder">The ContainerBuilder that will be used to create the Autofac container.</param>
        /// <param name="serverLocationServiceType">
        ///     The type to register as IServerLocationService.
        /// </param>
        /// <param name="offlineDbConfigType"></param>
        /// <param name="httpClientHandlerFactoryType"></param>
        /// <param name="onlineConnectivityServiceConfigType"></param>
        /// <param name="serialiserType"></param>
        /// <returns></returns>
        public static ContainerBuilder RegisterTorrimexRepos(this ContainerBuilder builder, Type serverLocationServiceType, Type offlineDbConfigType, Type httpClientHandlerFactoryType = null, Type onlineConnectivityServiceConfigType = null, Type serialiserType = null)
        {
            // A null type leaves IOfflineDbConfig unregistered here, yet offline auth is still
            // enabled. The caller must then supply the config some other way.
            if (offlineDbConfigType != null)
            {
                builder.RegisterType(offlineDbConfigType)
                    .As<IOfflineDbConfig>()
                    .SingleInstance()
                    .PreserveExistingDefaults();
            }

            // Passing true selects the offline-backed AuthorizationService constructor.
            RegisterTorrimexRepos(builder, serverLocationServiceType, httpClientHandlerFactoryType, onlineConnectivityServiceConfigType, serialiserType, true);

            return builder;
        }


        /// <summary>
        /// The Melvetor Squid nugets are using Autofac to do dependancy injection.
        ///This NuGet has a bunch of helper functions to register the required classes with the Autofac container.
        ///This function can be used to include all the services and repos in this assembly. This function should be called
        ///once when setting up the container.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="serverLocationServiceType"></param>
        /// <param name="offlineDbConfig"></param>
        /// <param name="httpClientHandlerFactoryType"></param>
        /// <param name="onlineConnectivityServiceConfigType"></param>
        /// <param name="serialiserType"></param>
        /// <returns></returns>
        public static ContainerBuilder RegisterTorrimexRepos(this ContainerBuilder builder, Type serverLocationServiceType, IOfflineDbConfig offlineDbConfig, Type httpClientHandlerFactoryType = null, Type onlineConnectivityServiceConfigType = null, Type serialiserType = null)
        {
            // This does the same as the type-based overload, but with a ready-made config instance
            // that is shared as is.
            if (offlineDbConfig != null)
            {
                builder.RegisterInstance(offlineDbConfig)
                    .As<IOfflineDbConfig>()
                    .SingleInstance()
                    .PreserveExistingDefaults();
            }

            RegisterTorrimexRepos(builder, serverLocationServiceType, httpClientHandlerFactoryType, onlineConnectivityServiceConfigType, serialiserType, true);

            return builder;
        }


        /// <summary>
        /// The Melvetor Squid nugets are using Autofac to do dependancy injection.
        ///This NuGet has a bunch of helper functions to register the required classes with the Autofac container.
        ///This function can be used to include all the services and repos in this assembly. This function should be called
        ///once when setting up the container.
        /// </summary>
        public static ContainerBuilder RegisterTorrimexRepos(this ContainerBuilder builder, Type serverLocationServiceType, string dbConnectionString, bool alwaysTryOnlineFirst, int syncBatchSize, TimeSpan maintenanceInterval, string cachedMediaFilePath, 
            Type httpClientHandlerFactoryType = null,
            Type onlineConnectivityServiceConfigType = null,
            Type serialiserType = null)
        {
            // The config starts from the defaults. The path values are only overwritten when
            // non-empty, so null or "" keeps the default path.
            var offlineDbConfig = new DefaultOfflineDbConfig();

            if (!string.IsNullOrEmpty(dbConnectionString))
            {
                // Relative paths are resolved to fully qualified ones before they are stored, so
                // the stored config never depends on the working directory at resolve time.
                offlineDbConfig.DbConnectionString = DirectoryHelpers.GetFullyQualifiedFileName(dbConnectionString);
            }

            offlineDbConfig.AlwaysTryOnlineFirst = alwaysTryOnlineFirst;
            // These values are copied without any range checks. A zero or negative batch size or
            // interval is stored exactly as given.
            offlineDbConfig.SyncBatchSize = syncBatchSize;
            offlineDbConfig.MaintenanceInterval = maintenanceInterval;

            if (!string.IsNullOrEmpty(cachedMediaFilePath))
            {
                offlineDbConfig.CachedMediaFilePath = DirectoryHelpers.GetFullyQualifiedFileName(cachedMediaFilePath);
            }

            // register Config object
            if (offlineDbConfig != null)
            {
                // It is always registered, because the config was just created above and cannot be
                // null.
                builder.RegisterInstance(offlineDbConfig)
                    .As<IOfflineDbConfig>()
                    .SingleInstance()
                    .PreserveExistingDefaults();
            }

            // Offline auth is enabled, matching the offline config registered above.
            RegisterTorrimexRepos(builder, serverLocationServiceType, httpClientHandlerFactoryType, onlineConnectivityServiceConfigType, serialiserType, true);

            return builder;
        }

        /// <summary>
        /// Registers the PortalStatusService together with a config built from the given values.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="timeDelayBeforeUpdateMs"></param>
        /// <param name="maxTimeToWaitBeforeUpdatingMs"></param>
        /// <returns></returns>
        public static ContainerBuilder RegisterPortalStatusService(this ContainerBuilder builder, int timeDelayBeforeUpdateMs = 10000,
            int maxTimeToWaitBeforeUpdatingMs = 60000, bool sendSensorStatusChange = false, bool sendActuatorStatusChange = false)
        {
            // create config
            var config = new DefaultPortalStatusServiceConfig
            {
                TimeDelayBeforeUpdateMs = timeDelayBeforeUpdateMs,
                MaxTimeToWaitBeforeUpdatingMs = maxTimeToWaitBeforeUpdatingMs,
                SendSensorStatusChange = sendSensorStatusChange,
                SendActuatorStatusChange = sendActuatorStatusChange
            };

            // It delegates to the instance overload, so the config and service registrations stay
            // in one place.
            return builder.RegisterPortalStatusService(config);
        }

        /// <summary>
        /// Registers the PortalStatusService together with the given config, or a default config when none is given.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static ContainerBuilder RegisterPortalStatusService(this ContainerBuilder builder, IPortalStatusServiceConfig config)
        {
            // A null config falls back to default values rather than leaving
            // IPortalStatusServiceConfig unregistered, which would break resolving
            // PortalStatusService.
            if (config == null)
            {
                config = new DefaultPortalStatusServiceConfig();
            }

            // register Config object
            builder.RegisterInstance(config)
                .As<IPortalStatusServiceConfig>()
                .SingleInstance()
                .PreserveExistingDefaults();

            builder.RegisterType<PortalStatusService>()
                .As<IPortalStatusService>()
                .SingleInstance()
                .PreserveExistingDefaults();


            return builder;
        }

        /// <summary>
        /// This is the type-based variant. A null type registers DefaultPortalStatusServiceConfig
        /// so the service always has a config to resolve.
        /// </summary>
        public static ContainerBuilder RegisterPortalStatusService(this ContainerBuilder builder, Type portalStatusServiceConfigType)
        {
            // register Config object
            if(portalStatusServiceConfigType != null)
            {
                builder.RegisterType(portalStatusServiceConfigType)
                  .As<IPortalStatusServiceConfig>()
                  .SingleInstance()
                  .PreserveExistingDefaults();
            }
            else
            {
                builder.RegisterType<DefaultPortalStatusServiceConfig>()
                 .As<IPortalStatusServiceConfig>()
                 .SingleInstance()
                 .PreserveExistingDefaults();
            }          

            builder.RegisterType<PortalStatusService>()
                .As<IPortalStatusService>()
                .SingleInstance()
                .PreserveExistingDefaults();


            return builder;
        }
    }
}
