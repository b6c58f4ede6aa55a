using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Contract.Service
{
    
    /// <summary>
    /// Online connectivity service can determine whether the device is able to communicate to Navigator web API.
    /// </summary>
    public interface ITorrimexOnlineConnectivityService : IOnlineConnectivityService
    {
        /// <summary>
        /// Must be inform by the authentication service when the login status changes.
        /// </summary>
        /// <param name="loggedIn"></param>
        void OnAgentLoginStatusChange(bool loggedIn);

    }
}
