using System;

namespace Torrimex.Client.Contract.Config
{
    /// <summary>
    /// Settings for the offline cache database and its cached media files.
    /// </summary>
    public interface IOfflineDbConfig
    {
        /// <summary>
        ///     The Connection string to connect to the Offline DbContext
        /// </summary>
        string DbConnectionString { get; set; }

        /// <summary>
        /// Chooses whether the online service is tried before the offline cache.
        /// </summary>
        bool AlwaysTryOnlineFirst { get; set; }
        /// <summary>
        /// The number of most recent events that are processed from the offline cache
        /// during routine synchronisation.
        /// </summary>
        int SyncBatchSize { get; set; }
        
        /// <summary>
        /// The time after which we are willing to conduct our maintenance sweep over the cache database,
        /// deleting old cached responses.
        /// </summary>
        TimeSpan MaintenanceInterval { get; set; }

        /// <summary>
        /// The system's configured media storage path.
        /// </summary>
        string CachedMediaFilePath { get; set; }
    }
}
