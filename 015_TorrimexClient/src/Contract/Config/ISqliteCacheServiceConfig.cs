/*
 * Exposes the read-only location of the offline cache.
 */
namespace Torrimex.Client.Contract.Config
{
    public interface ISqliteCacheServiceConfig
    {
        string OfflineCacheLocation { get; }
    }
}
