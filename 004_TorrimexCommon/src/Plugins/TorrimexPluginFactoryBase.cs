/*
 * Builds plugin instances once, in the constructor, and hands them out as a list. For each
 * registration from the registration service, it takes the assembly already loaded for the DLL
 * path, finds the named class, and constructs it through the Autofac scope or, when the scope is
 * null, through the Activator. It keeps only objects that implement the plugin interface. A
 * failure is logged and skipped for that registration, so the remaining registrations are still
 * processed.
 */
using Autofac;
using Torrimex.Common.Contract.Plugins;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Torrimex base class for Plugins in the SDKs
/// Locates, constructs (with Autofac) and deploys plugins for the associated SDK
/// NOTE: The classNames and Assemblys to be deployed as plugins must be listed in the plugin configuration file read by the registration service
/// </summary>
namespace Torrimex.Common.Plugins
{
    /// <summary>
    /// PConfig supplies DllFilePath and ClassName for each entry; PInterface is constrained to a
    /// reference type so the 'as' cast below is allowed.
    /// </summary>
    public abstract class TorrimexPluginFactoryBase<PConfig, PInterface> : ITorrimexPluginFactoryBase<PInterface>
        where PConfig : TorrimexPluginRegistrationBase
        where PInterface : class
    {
        protected ILifetimeScope _container;
        protected ITorrimexPluginRegistrationServiceBase<PConfig> _pluginRegistrationService;
        protected ILogService _logService;
        /// <summary>
        /// Holds one instance per registration key; it is filled only by ResolvePlugins.
        /// </summary>
        protected ConcurrentDictionary<PConfig, PInterface> _plugins = new ConcurrentDictionary<PConfig, PInterface>();
        
        public TorrimexPluginFactoryBase(ILifetimeScope container, ITorrimexPluginRegistrationServiceBase<PConfig> pluginRegistrationService, ILogService logService)
        {
            _pluginRegistrationService = pluginRegistrationService;
            _logService = logService;
            _container = container;

            // Runs inside the base constructor, after the fields are set, so a subclass
            // constructor body has not yet run when plugins are resolved.
            ResolvePlugins();
        }

        /// <summary>
        /// resolve plugin instances for all registrations provided by the registration service
        /// </summary>
        private void ResolvePlugins()
        {
            _logService.LogMessage($"Resolving plugins of type '{typeof(PInterface).Name}'");

            var pluginRegistrations = _pluginRegistrationService.GetPluginRegistrations();
            // A null list ends resolution with no plugins stored; an empty list skips the loop and
            // logs 0 resolved.
            if (pluginRegistrations == null)
            {
                _logService.LogMessage($"No plugin registrations of interface '{typeof(PInterface).Name}' provided");
                return;
            }

            _logService.LogMessage($"Found {pluginRegistrations.Count()} plugin registrations of interface '{typeof(PInterface).Name}'");
            
            if (_container != null)
            {
                _logService.LogMessage($"Constructing instances of interface '{typeof(PInterface).Name}' using Autofac");
            }
            else
            {
                _logService.LogMessage($"Constructing instances of interface '{typeof(PInterface).Name}' using the Activator");
            }
            foreach (var registration in pluginRegistrations)
            {
                try
                {
                    var assembly = _pluginRegistrationService.GetLoadedAssembly(registration.DllFilePath);
                    // A DLL the registration service failed to load gives null here; it is logged
                    // as Fatal and that entry is skipped.
                    if(assembly == null)
                    {
                        _logService.LogMessage($"Plugin assembly not loaded for interface '{typeof(PInterface).Name}': '{registration.DllFilePath}'", ErrorLevel.Fatal, null);
                        continue;
                    }

                    // GetType returns null for an unknown class name; the null type then reaches
                    // construction, and any exception there is caught and logged as Fatal below.
                    var objectType = assembly?.GetType(registration.ClassName);

                    object obj;
                    if (_container != null)
                    {
                        // Autofac can fill constructor dependencies, but the type must have been
                        // registered in the container, as RegisterPlugins in the registration
                        // service does.
                        obj = _container.Resolve(objectType);
                    }
                    else
                    {
                        // Without a container, the class needs a public parameterless constructor.
                        obj = Activator.CreateInstance(objectType);                        
                    }
                    
                    if (obj == null)
                    {
                        _logService.LogMessage($"Failed to construct instance of '{objectType}' for interface '{typeof(PInterface).Name}', plugin not loaded for registration '{registration.DllFilePath} => {registration.ClassName}'");
                        continue;
                    }

                    // An object that does not implement PInterface becomes null and is logged
                    // below rather than stored.
                    var implementationClassService = obj as PInterface;
                    if (implementationClassService != null)
                    {
                        // If an equal registration key is seen again, its earlier instance is
                        // replaced.
                        _plugins.AddOrUpdate(registration, implementationClassService, (k, v) => { return implementationClassService; });
                    }

                    if (implementationClassService == null)
                    {
                        _logService.LogMessage($"Failed to construct instance of interface '{typeof(PInterface).Name}', plugin not loaded for registration '{registration.DllFilePath} => {registration.ClassName}'");
                    }
                }
                catch(Exception ex)
                {
                    // Catching inside the loop keeps one failing registration from stopping the
                    // rest.
                    _logService.LogMessage($"Error resolving plugins of interface '{typeof(PInterface).Name}'", ErrorLevel.Fatal, ex);
                }
            }

            // This count can be lower than the registration count when entries fail.
            _logService.LogMessage($"Resolved {_plugins.Count} plugins of interface '{typeof(PInterface).Name}'");
        }

        /// <summary>
        /// Gets a list of all instances of the plugin interface type to be called
        /// </summary>
        /// <returns></returns>
        public List<PInterface> GetPlugins()
        {
            // Returns a new list each call; its order follows dictionary enumeration, not the
            // order of the registrations.
            return _plugins.Values.ToList();
        }
    }
}
