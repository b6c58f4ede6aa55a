using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;

namespace Client.Tests.Shared
{
    /// <summary>
    /// The caller's server location: set once the stand-in server has its port. Shared by the
    /// client test projects.
    /// </summary>
    public class TestServerLocationService : IServerLocationService
    {
        private string _location;

        public Task<string> GetServerLocationAsync() => Task.FromResult(_location);

        public Task SetServerLocationAsync(string uri)
        {
            _location = uri;
            return Task.CompletedTask;
        }

        public string GetServerLocation() => _location;

        public void SetServerLocation(string uri) => _location = uri;
    }
}
