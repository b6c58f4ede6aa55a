using Torrimex.Client.Contract.Config;

namespace Torrimex.Client.Contract.Config
{
    /// <summary>
    /// Configuration of the order processor cache,
    /// giving the path of its database.
    /// </summary>
    public interface IOrderProcessorCacheConfig
    {
        /// <summary>
        /// The location of the order processor's cache database file.
        /// </summary>
        string DbPath { get; set; }
    }
}
