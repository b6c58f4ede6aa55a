using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Print.PrinterApi.Contract;

namespace Torrimex.Print.Wpf.Services
{
    /// <summary>
    /// The server address from App.config (TorrimexBaseUrl, read by ILocalConfigService); a value
    /// set at run time replaces it until the app closes.
    /// </summary>
    public class AppConfigServerLocationService : IServerLocationService
    {
        private string _location;

        public AppConfigServerLocationService(ILocalConfigService localConfigService)
        {
            _location = localConfigService.TorrimexBaseUrl;
        }

        /// <summary>
        /// The server address.
        /// </summary>
        public string GetServerLocation() => _location;

        /// <summary>
        /// Replaces the server address.
        /// </summary>
        public void SetServerLocation(string uri) => _location = uri;

        /// <summary>
        /// The server address.
        /// </summary>
        public Task<string> GetServerLocationAsync() => Task.FromResult(_location);

        /// <summary>
        /// Replaces the server address.
        /// </summary>
        public Task SetServerLocationAsync(string uri)
        {
            _location = uri;
            return Task.CompletedTask;
        }
    }
}
