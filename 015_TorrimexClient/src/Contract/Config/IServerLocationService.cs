/*
 * Declares reading and writing the server location as a string URI, each in both synchronous and
 * asynchronous form.
 */
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Config
{
    public interface IServerLocationService
    {
        Task<string> GetServerLocationAsync();
        Task SetServerLocationAsync(string uri);
        string GetServerLocation();
        void SetServerLocation(string uri);
    }
}
