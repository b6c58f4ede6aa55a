using Torrimex.Client.Contract.Config;

namespace Torrimex.Client.Contract.Config
{
    /// <summary>
    /// Default configuration of the order processor cache,
    /// giving the path of its database.
    /// </summary>
    public class DefaultOrderProcessorCacheConfig : IOrderProcessorCacheConfig
    {
        /// <summary>
        /// A relative path, so it resolves against the process's working directory.
        /// </summary>
        public string DbPath { get; set; } = "OrderCache.db";
    }
}
