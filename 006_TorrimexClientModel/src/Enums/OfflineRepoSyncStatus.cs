/*
 * Sync states of the offline store. The first five carry EnumMember strings, which Newtonsoft's
 * string enum converter writes as the JSON text. The later members have explicit values, and
 * failure states use negative numbers.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Torrimex.Client.Model.Enums
{
    public enum OfflineRepoSyncStatus
    {
        [EnumMember(Value = "Sync Error")]
        SyncError = -1,

        [EnumMember(Value = "Not Sync'd")]
        NotSyncd = 0,

        [EnumMember(Value = "Syncing Requests")]
        InProgress_Requests = 1,

        [EnumMember(Value = "Syncing Data")]
        InProgress_Data = 2,

        [EnumMember(Value = "Complete")]
        Complete = 3,
        /// <summary>
        /// Names the callers use, appended so the existing values stay fixed.
        /// </summary>
        Syncing = 4,
        /// <summary>
        /// Members without EnumMember are written under their own names when serialized as strings.
        /// </summary>
        SyncingCachedRequests = 5,
        Synced = 6,
        NotSynced = 7,
        CachedRequestsSyncing = 8,
        OfflineDataSyncing = 9,
        SyncComplete = 10,
        Error = -2,
        Failed = -3
    }
}
