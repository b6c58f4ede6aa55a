/*
 * Contract for a service that lists plugin registrations and returns the assembly already loaded
 * for a DLL path.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Torrimex.Common.Contract.Plugins
{
    public interface ITorrimexPluginRegistrationServiceBase<PConfig>
    {
        Assembly GetLoadedAssembly(string dllFilePath);
        IList<PConfig> GetPluginRegistrations();
    }
}
