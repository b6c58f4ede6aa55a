namespace Melvetor.Squid.Glue
{
    using System;
    using Autofac;
    using Melvetor.Squid.Contract.Configs;
    using Melvetor.Squid.Contract.Model;
    using Melvetor.Squid.Contract.Services;
    using Melvetor.Squid.Services;

    /// <summary>
    /// Each method returns the same builder so registrations can be chained, and most use
    /// PreserveExistingDefaults so that a service registered earlier stays the one resolved.
    /// </summary>
    public static class SquidGlue
    {
        /// <summary>
        /// Register an IEntityService of type T for Dependency Injection
        /// </summary>
        /// <typeparam name="T">Type must implement IEntity</typeparam>
        /// <param name="builder">IoC builder to register with</param>
        /// <param name="storagePath">Optional path override</param>
        public static ContainerBuilder RegisterEntityService<T>(this ContainerBuilder builder, string storagePath = null) where T : class, IEntity, new()
        {
            // An empty or null storagePath falls back to the current user's Documents folder, so a
            // blank string never becomes a relative path.
            FileService fileService = new FileService(string.IsNullOrEmpty(storagePath) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : storagePath);
            // The instance is built here rather than by the container, so the serialiser and file
            // service are fixed at registration time and a registered ISerialiserService is not
            // used.
            EntityService<T> entityService = new EntityService<T>(new NewtonsoftSerialiserService(), fileService);
            // PreserveExistingDefaults keeps any IEntityService<T> registered earlier as the
            // default, so calling this twice for the same T leaves the first storage path in
            // effect.
            builder.RegisterInstance(entityService).As<IEntityService<T>>().SingleInstance().PreserveExistingDefaults();

            return builder;
        }

        /// <summary>
        /// Register an IEntityService of type T for Dependency Injection
        /// </summary>
        /// <typeparam name="T">Type must implement IEntity</typeparam>
        /// <param name="builder">IoC builder to register with</param>
        /// <param name="entitySubFolder">Storage folder for Entities</param>
        /// <param name="storagePath">Optional path override</param>
        public static ContainerBuilder RegisterEntityService<T>(this ContainerBuilder builder, string entitySubFolder, string storagePath = null) where T : class, IEntity, new()
        {
            FileService fileService = new FileService(string.IsNullOrEmpty(storagePath) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : storagePath);
            // Same as the overload above, but entities are kept under entitySubFolder within the
            // storage path.
            EntityService<T> entityService = new EntityService<T>(new NewtonsoftSerialiserService(), fileService, entitySubFolder);
            builder.RegisterInstance(entityService).As<IEntityService<T>>().SingleInstance().PreserveExistingDefaults();

            return builder;
        }

        /// <summary>
        /// Registers an IEntityService of type T for Dependency Injection
        /// </summary>
        /// <param name="builder">IoC builder to register with</param>
        /// <param name="storagePath">Optional path override</param>
        /// <param name="serialiserType">Optional serialiser type, NewtonsoftSerialiserService by default</param>
        public static ContainerBuilder RegisterGenericEntityService(this ContainerBuilder builder, string storagePath = null, Type serialiserType = null)
        {
            // This single file service is shared by every closed EntityService<T> that the open
            // generic registration below resolves.
            FileService fileService = new FileService(string.IsNullOrEmpty(storagePath) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : storagePath);
            builder.RegisterInstance(fileService).As<IFileService>().SingleInstance().PreserveExistingDefaults();

            // A caller-supplied serialiser type must implement ISerialiserService, or the
            // registration is rejected when the container is built.
            if (serialiserType != null)
            {
                builder.RegisterType(serialiserType).As<ISerialiserService>().SingleInstance().PreserveExistingDefaults();
            }
            else
            {
                builder.RegisterType<NewtonsoftSerialiserService>().As<ISerialiserService>().SingleInstance().PreserveExistingDefaults();
            }

            // This open generic has no PreserveExistingDefaults, so it becomes the default over
            // any IEntityService<T> registered earlier; the per-type overloads above only win when
            // called after this one.
            builder.RegisterGeneric(typeof(EntityService<>)).As(typeof(IEntityService<>)).SingleInstance();

            return builder;
        }

        /// <summary>
        /// Register an ISettingsService of type T for Dependency Injection
        /// </summary>
        /// <typeparam name="T">Type must implement IEntity</typeparam>
        /// <param name="builder">IoC builder to register with</param>
        /// <param name="storagePath">Optional path override</param>
        public static ContainerBuilder RegisterSettingsService<T>(this ContainerBuilder builder, string storagePath = null) where T : class, IEntity, new()
        {
            FileService fileService = new FileService(string.IsNullOrEmpty(storagePath) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : storagePath);
            // The settings service gets its own private entity service, which is not shared with
            // any IEntityService<T> registered for the same type.
            EntityService<T> entityService = new EntityService<T>(new NewtonsoftSerialiserService(), fileService);
            SettingsService<T> settingsService = new SettingsService<T>(entityService);
            builder.RegisterInstance(settingsService).As<ISettingsService<T>>().SingleInstance().PreserveExistingDefaults();

            return builder;
        }

        /// <summary>
        /// Register an ISettingsService of type T for Dependency Injection
        /// </summary>
        /// <typeparam name="T">Type must implement IEntity</typeparam>
        /// <param name="builder">IoC builder to register with</param>
        /// <param name="entitySubFolder">Storage folder for Entities</param>
        /// <param name="storagePath">Optional path override</param>
        public static ContainerBuilder RegisterSettingsService<T>(this ContainerBuilder builder, string entitySubFolder, string storagePath = null) where T : class, IEntity, new()
        {
            FileService fileService = new FileService(string.IsNullOrEmpty(storagePath) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : storagePath);
            EntityService<T> entityService = new EntityService<T>(new NewtonsoftSerialiserService(), fileService, entitySubFolder);
            SettingsService<T> settingsService = new SettingsService<T>(entityService);
            builder.RegisterInstance(settingsService).As<ISettingsService<T>>().SingleInstance().PreserveExistingDefaults();

            return builder;
        }

        /// <summary>
        /// Registers an ISettingsService of type T for Dependency Injection
        /// </summary>
        /// <param name="builder">IoC builder to register with</param>
        /// <param name="storagePath">Optional path override</param>
        /// <param name="serialiserType">Optional serialiser type, NewtonsoftSerialiserService by default</param>
        public static ContainerBuilder RegisterGenericSettingsService(this ContainerBuilder builder, string storagePath = null, Type serialiserType = null)
        {
            // The entity, file and serialiser registrations come first because SettingsService<T>
            // is resolved from the container and needs IEntityService<T>.
            RegisterGenericEntityService(builder, storagePath, serialiserType);
            // Like the entity generic, this has no PreserveExistingDefaults and overrides any
            // earlier ISettingsService<T> registration.
            builder.RegisterGeneric(typeof(SettingsService<>)).As(typeof(ISettingsService<>)).SingleInstance();

            return builder;
        }

        /// <summary>
        /// Registers the ConnectivityService and Config class from Squid
        /// </summary>
        /// <param name="builder">IoC container builder</param>
        /// <param name="configType">Configuration class type</param>
        public static ContainerBuilder RegisterOnlineConnectivityService(this ContainerBuilder builder, Type configType)
        {
            // The service is built by the container, so it needs an
            // IOnlineConnectivityServiceConfig registration to resolve; each overload supplies
            // one.
            builder.RegisterType<OnlineConnectivityService>()
                .As<IOnlineConnectivityService>()
                .SingleInstance()
                .PreserveExistingDefaults();

            // configType must implement IOnlineConnectivityServiceConfig and is built by the
            // container once, then shared.
            builder.RegisterType(configType)
                .As<IOnlineConnectivityServiceConfig>()
                .SingleInstance()
                .PreserveExistingDefaults();

            return builder;
        }

        /// <summary>
        /// Registers the ConnectivityService and Config class from Squid
        /// </summary>
        /// <param name="builder">IoC container builder</param>
        /// <param name="config">Configuration object instance</param>
        public static ContainerBuilder RegisterOnlineConnectivityService(this ContainerBuilder builder, IOnlineConnectivityServiceConfig config)
        {
            builder.RegisterType<OnlineConnectivityService>()
                .As<IOnlineConnectivityService>()
                .SingleInstance()
                .PreserveExistingDefaults();

            // The caller's instance is handed out as-is to every resolver.
            builder.RegisterInstance(config)
                .As<IOnlineConnectivityServiceConfig>()
                .SingleInstance()
                .PreserveExistingDefaults();

            return builder;
        }

        /// <summary>
        /// Registers the ConnectivityService and Config class from Squid
        /// </summary>
        /// <param name="builder">IoC container builder</param>
        /// <param name="url">Url to check for connection/online status</param>
        /// <param name="onlineCheckIntervalMs">How often, in Ms, to check for online</param>
        /// <param name="offlineCheckIntervalMs">How often, in Ms, to check if offline</param>
        /// <param name="heartbeatIntervalMs">How often, in Ms, to send heartbeat (If debounce enabled)</param>
        /// <param name="debounceOfflineDetection">Should go offline require x amount of failures first?</param>
        /// <param name="offlineDebounceLimit">How many failed attempts before going offline?</param>
        public static ContainerBuilder RegisterOnlineConnectivityService(this ContainerBuilder builder,
            string url,
            int onlineCheckIntervalMs = 1_800_000,
            int offlineCheckIntervalMs = 30_000,
            int heartbeatIntervalMs = 20_000,
            bool debounceOfflineDetection = true,
            int offlineDebounceLimit = 3)
        {
            builder.RegisterType<OnlineConnectivityService>()
                .As<IOnlineConnectivityService>()
                .SingleInstance()
                .PreserveExistingDefaults();

            // With the defaults, an online state is rechecked every 1,800,000 ms (30 minutes), an
            // offline state every 30,000 ms, and the heartbeat runs every 20,000 ms.
            DefaultOnlineConnectivityServiceConfig cfg = new DefaultOnlineConnectivityServiceConfig()
            { 
                Url = url,
                OnlineCheckIntervalMs = onlineCheckIntervalMs,
                OfflineCheckIntervalMs = offlineCheckIntervalMs,
                HeartbeatIntervalMs = heartbeatIntervalMs,
                DebounceOfflineDetection = debounceOfflineDetection,
                OfflineDebounceLimit = offlineDebounceLimit
            };

            builder.RegisterInstance(cfg)
                .As<IOnlineConnectivityServiceConfig>()
                .SingleInstance()
                .PreserveExistingDefaults();

            return builder;
        }
    }
}
