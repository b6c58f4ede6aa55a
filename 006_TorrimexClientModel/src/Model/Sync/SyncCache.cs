using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Torrimex.Client.Model.Model.Sync
{
    /// <summary>
    /// Offline is first, so a default result means nothing reached the server.
    /// </summary>
    public enum SyncCacheOperationResult
    {
        Offline,
        Completed,
        HasErrors
    }

    public enum SyncCacheRequestType
    {
        Create,
        Update,
        Delete,
        /// <summary>
        /// Names the callers use, appended so the existing values stay fixed.
        /// </summary>
        Add,
        HasProperties,
        Other
    }
}
