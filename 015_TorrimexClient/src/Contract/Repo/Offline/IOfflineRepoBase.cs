using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;
using Torrimex.Client.Model.Model.Sync;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Offline
{

    /// <summary>
    /// Base Offline interface for entities which can be download for offline use.
    /// </summary>
    /// <typeparam name="TSummaryEntity"></typeparam>
    /// <typeparam name="TDetailEntity"></typeparam>
    public interface IOfflineRepoBase<TSummaryEntity, TDetailEntity>
    {

        #region Offline Data

        /// <summary>
        /// Download and store summary (and all entities available offline for the entity type).
        /// </summary>
        Task<bool> SyncOfflineData();

        /// <summary>
        /// Delete all local copies of entities of type.
        /// </summary>
        Task DeleteAllLocalEntities();

        #endregion

        #region Cached Requests

        /// <summary>
        /// Deletes all Cached Requests
        /// </summary>
        Task DeleteAllCachedRequests();

        /// <summary>
        /// Cancels a cached request from being synced to the server.
        /// </summary>
        /// <param name="id">The cached request id</param>
        Task<DbOperationResult> DeleteCachedRequest(Guid id);

        /// <summary>
        /// Sync results of cached requests for offline use.
        /// </summary>
        Task<SyncCacheResults> SyncCachedRequests();

        /// <summary>
        /// Get list of all the cached requests.
        /// </summary>
        Task<IList<CachedRequest<TDetailEntity>>> GetCachedRequests();

        /// <summary>
        /// Gets a cached request.
        /// </summary>
        /// <param name="requestId"></param>
        CachedRequest<TDetailEntity> GetCachedRequest(Guid requestId);

        /// <summary>
        /// Re-attempts sync of a failed cached request, with a modified method payload.
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="resolveDto"></param>
        Task<SyncCacheRequestResult<TDetailEntity>> ResolveCacheSyncError(Guid requestId, object resolveDto);
        
        /// <summary>
        /// Gets any property updates in a cached request that conflict with the server.
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="currentDetail"></param>
        /// <returns></returns>
        List<PropertyUpdateComparison> GetCachedRequestConflicts(Guid requestId, object currentDetail);

        #endregion

        /// <summary>
        /// Get count of cached requests.
        /// </summary>
        long GetCachedRequestCount();

        /// <summary>
        /// Get count of offline downloaded entities for current. 
        /// </summary>
        long GetLocalSyncdEntityCount();

        /// <summary>
        /// Get the last date that the offline repo was synced.
        /// </summary>
        DateTime? GetLastSyncDate();

        /// <summary>
        /// Get the current status of the Offline Repo.
        /// </summary>
        /// <returns></returns>
        OfflineRepoSyncStatus GetSyncStatus();

    }
}
