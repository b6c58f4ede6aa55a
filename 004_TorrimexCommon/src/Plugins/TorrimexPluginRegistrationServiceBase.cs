using Autofac;
using Torrimex.Common.Contract.Plugins;
using Newtonsoft.Json;
using Melvetor.Squid.Lite.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Torrimex.Common.Plugins
{
    /// <summary>
    /// Reads the plugin list from JSON and loads each listed assembly once, keyed by its full path.
    /// It also supplies referenced assemblies from the plugin folders.
    /// </summary>
    public abstract class TorrimexPluginRegistrationServiceBase<PConfig> : ITorrimexPluginRegistrationServiceBase<PConfig>
        where PConfig : TorrimexPluginRegistrationBase
    {        
        protected List<PConfig> _pluginRegistrationList;
        protected Dictionary<string, Assembly> _loadedAssemblies = new Dictionary<string, Assembly>();

        public TorrimexPluginRegistrationServiceBase(TorrimexPluginRegistrationServiceConfig config)
        {
            // Any error while reading or loading is traced and otherwise swallowed. The finally block still leaves an
            // empty list, so later calls never see null.
            try
            {

                //subscribe to the resolution event
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;


                var file = DirectoryHelpers.GetFullyQualifiedFileName(config.PluginConfigFile);

                if (File.Exists(file))
                {
                    var pluginsJson = File.ReadAllText(file);
                    // A file containing only null deserializes to null, which the finally block
                    // replaces with an empty list.
                    _pluginRegistrationList = JsonConvert.DeserializeObject<List<PConfig>>(pluginsJson);
                }

                LoadPlugins();
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Error reading plugin configuration or loading plugins, Exception: {ex}");
            }
            finally
            {
                if (_pluginRegistrationList == null)
                {
                    _pluginRegistrationList = new List<PConfig>();
                }
            }
        }

        /// <summary>
        /// Load plugins from the file system!
        /// </summary>
        private void LoadPlugins()
        {
            if (_pluginRegistrationList == null || _pluginRegistrationList.Count <= 0)
            {
                return;
            }

            var uri = new Uri(Assembly.GetEntryAssembly().GetName().CodeBase);
            var path = new FileInfo(uri.AbsolutePath).Directory.FullName;

            // A missing or bad DLL throws out of this loop, so assemblies listed after it stay
            // unloaded until RegisterPlugins tries again.
            foreach (var plugin in _pluginRegistrationList)
            {
                Assembly assembly;

                if (!_loadedAssemblies.ContainsKey(plugin.DllFilePath))
                {
                    assembly = Assembly.LoadFile(plugin.DllFilePath);
                    _loadedAssemblies.Add(plugin.DllFilePath, assembly);
                }
                else
                {
                    assembly = _loadedAssemblies[plugin.DllFilePath];
                }
            }

        }

          
        /// <summary>
        /// Register all plugins for deployment when the Autofac Builder.Build() method is called
        /// NOTE: no instances are constructed at this stage, but the plugins are registered (code files are loaded)
        /// NOTE: plugin instances are constructed by an external caller using protected _container (for Autofac) or with the Activator
        /// </summary>
        /// <param name="builder"></param>
        public virtual void RegisterPlugins(ContainerBuilder builder)
        {
            // Loads any assembly the constructor missed, skipping it with a trace on failure. Each
            // found type is registered as itself and its interfaces, as one shared instance.
            foreach (var plugin in _pluginRegistrationList)
            {
                Assembly assembly = null;
                if (!_loadedAssemblies.ContainsKey(plugin.DllFilePath))
                {
                    try
                    {
                        assembly = Assembly.LoadFile(plugin.DllFilePath);
                        _loadedAssemblies.Add(plugin.DllFilePath, assembly);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine($"Error loading plugin at: {plugin.DllFilePath}, Exception: {ex}");
                        continue;
                    }
                }
                else
                {
                    assembly = _loadedAssemblies[plugin.DllFilePath];
                }

                var type = assembly.GetType(plugin.ClassName);

                if (type != null)
                {
                    builder.RegisterType(type).AsSelf().AsImplementedInterfaces().SingleInstance();
                }
                else
                {
                    Trace.WriteLine($"Failed to resolved class '{plugin.ClassName}' from dll '{plugin.DllFilePath}'");
                }
            }
        }


        #region Public methods

        /// <summary>
        /// the plugin interface assembly should have been loaded when this class is constructed
        /// </summary>
        /// <param name="dllFilePath"></param>
        /// <returns></returns>
        public Assembly GetLoadedAssembly(string dllFilePath)
        {
            // Callers must pass the fully qualified path as stored by DllFilePath, otherwise the
            // lookup misses.
            if(_loadedAssemblies.ContainsKey(dllFilePath))
            {
                return _loadedAssemblies[dllFilePath];
            }

            return null;
        }

        /// <summary>
        /// Return the list of plugin registrations
        /// </summary>
        /// <returns></returns>
        public IList<PConfig> GetPluginRegistrations()
        {
            return _pluginRegistrationList;
        }

        #endregion Public methods
        /// <summary>
        /// Called by the runtime when a reference cannot be found in the usual places. Plugin
        /// folders are searched in list order and the first match wins.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            //Check if the assembly is already loaded
            var assembly = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName == args.Name).FirstOrDefault();
            if (assembly != null)
                return assembly;
            
            //if the cross referenced assembly was not loaded as a plugin it must already exist in the output directory
            if (args.RequestingAssembly == null)
                return null;

            //try find the referenced assembly
            foreach (var plugin in _pluginRegistrationList)
            {
                var path = Path.GetDirectoryName(plugin.DllFilePath);
                var assemblyName = new AssemblyName(args.Name).Name;
                var combinedPath = Path.Combine(path, assemblyName);
                // A name such as "Foo" is tried as "Foo.dll" and then "Foo.exe" in each plugin's
                // folder.
                var assemblyFile = combinedPath + ".dll";

                if (!File.Exists(assemblyFile))
                {
                    assemblyFile = combinedPath + ".exe";
                    if (!File.Exists(assemblyFile))
                    {
                        continue;
                    }
                }

                // LoadFrom is used, unlike LoadFile for the plugins, so the file joins the
                // load-from context and its own references can resolve.
                var loadedAssembly = Assembly.LoadFrom(assemblyFile);

                return loadedAssembly;
            }

            return null;
        }
    }

    public class TorrimexPluginRegistrationServiceConfig
    {        
        /// <summary>
        /// Can be relative, since it is made fully qualified before it is read.
        /// </summary>
        public string PluginConfigFile { get; set; }
    }

    
}
