using System;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Contract.Config
{
    /// <summary>
    /// Default settings of the offline (SQLite) database.
    /// </summary>
    public class DefaultOfflineDbConfig : IOfflineDbConfig
    {
        /// <summary>
        /// The database file, beside the program by default.
        /// </summary>
        public string DbConnectionString { get; set; } = "TorrimexClient.db".GetFullyQualifiedFileName();

        /// <summary>
        /// When true a call tries the server even while the device is thought offline.
        /// </summary>
        public bool AlwaysTryOnlineFirst { get; set; } = false;

        /// <summary>
        /// How many entities one sync request fetches.
        /// </summary>
        public int SyncBatchSize { get; set; } = 100;

        /// <summary>
        /// How often the database is maintained.
        /// </summary>
        public TimeSpan MaintenanceInterval { get; set; } = TimeSpan.FromDays(1);

        /// <summary>
        /// Where cached media files are kept.
        /// </summary>
        public string CachedMediaFilePath { get; set; } = "CachedMedia".GetFullyQualifiedFileName();
    }
}
