using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Torrimex.Client.Model.Common;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Common;
using Torrimex.Client.Common.Observables;
using Torrimex.Client.Connectivity;
using Torrimex.Client.Contract.Common.Services;
using Torrimex.Client.Contract.Connectivity;
using Torrimex.Client.Contract.Repo.Online;
using Torrimex.Client.Context;
using Torrimex.Client.Context.Config;
using Torrimex.Client.Contract.Device;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Model.Sync;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Melvetor.Squid.Logging;
using Melvetor.Squid.Logging.Contract.Services;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Repo.Offline;
using Melvetor.Squid.Contract.Enums;
using Torrimex.Client.Contract.Request;
using Melvetor.Squid;

namespace Torrimex.Client.Repo.Offline
{
    public abstract partial class OfflineRepoBase
        <TSummaryEntity, TDetailEntity> : IBaseOfflineRepo
        where TSummaryEntity : EntityDtoBase
        where TDetailEntity : TSummaryEntity
    {
        private async Task<DbOperationResult> CacheRequest(
            CachedRequest<TDetailEntity> request)
        {
            using (var context = new TorrimexClientContext(this._dbConfig))
            {
                // For update requests, get a snapshot of the entity being updated for display purposes
                if (request.EntityId != null)
                {
                    // The snapshot is taken before the request is stored, so it records the entity
                    // as it was when the request was queued, with the version it was based on.
                    var entity = await this.GetLocalDetailByAsync(context, i => i.Id == request.EntityId);
                    if (entity != null)
                    {
                        // Store latest version no of entity
                        request.EntityVersionNo = entity.EntityVersionNo;

                        // Store copy of entity
                        request.EntityCopy = JsonConvert.SerializeObject(entity);
                    }
                }

                // The request is saved even when no local entity matches its id; in that case it
                // has no snapshot or version number.
                await context.Set<CachedRequest<TDetailEntity>>().AddAsync(request);
                DbOperationResult result = await this.SaveChangesAsync(context);
                return result;
            }
        }

        private async Task<SyncCacheResults> SyncCachedRequests()
        {
            var results = new SyncCacheResults();

            // Exit early if we're offline
            if (!this._isOnline)
            {
                // Nothing is read or deleted while offline, and the sync status is left unchanged.
                return results;
            }

            SyncCacheRequestResult<TDetailEntity> result = null;

            try
            {
                using (var context = new TorrimexClientContext(this._dbConfig))
                {
                    var cachedRequests = await this.GetCachedRequests(context);
                    foreach (var cachedRequest in cachedRequests)
                    {
                        // Reset on each pass so a result from the previous request never carries
                        // over when both handlers throw.
                        result = null;

                        try
                        {
                            //Try delux method first
                            result = await this.BaseHandleSyncCacheRequest(cachedRequest);

                            // If no result, fallback to common method
                            if (result == null)
                            {
                                result = await this.HandleSyncCacheRequest(cachedRequest);
                            }
                        }
                        catch (Exception e)
                        {
                            // The exception is logged and not rethrown, so one bad request never
                            // aborts the loop itself; the outcome is decided by the result checks
                            // below.
                            this._logService.LogMessage(
                                $"{typeof(TSummaryEntity).Name}: Error syncing cahed request: {cachedRequest.Id}",
                                ErrorLevel.Error, e);

                            // Special case for situations where the request is no longer valid
                            //  in these cases we want to just swallow the request
                            if (e is WebRepoException)
                            {
                                // A web repo rejection is treated as a successful update so the
                                // request is deleted from the cache instead of blocking every
                                // later request on each sync.
                                result = new SyncCacheRequestResult<TDetailEntity>();
                                result.RequestType = SyncCacheRequestType.Update;
                                result.Success = true;

                                this._logService.LogMessage(
                                    $"{typeof(TSummaryEntity).Name}: Swallowing cahed request: " +
                                    $"{JsonConvert.SerializeObject(cachedRequest)}",
                                    ErrorLevel.Error);
                            }
                        }

                        // A null result means neither handler produced an outcome; it counts as a
                        // failure, so the request stays cached and the run stops.
                        if (result != null && result.Success)
                        {
                            // Delete the cache request
                            await this.DeleteCachedRequest(context, cachedRequest.Id);

                            // If it was a create request, store that as well
                            if (result.RequestType == SyncCacheRequestType.Add)
                            {
                                // Only add requests report a result DTO id, so that callers can
                                // map the new entities created during the sync.
                                results.RecordCreatedEntity(result.ResultDto.Id);
                            }

                            // Keep track of the number of successful requests
                            results.CountSuccess();
                        }
                        else
                        {
                            // Failed - record so we know not to sync again until a manual refresh
                            results.RecordErrorRequest(cachedRequest.Id);
                        }

                        // Don't keep processing if we had a error syncing something
                        if (results.HasErrors)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this._logService.LogMessage(
                    $"{typeof(TSummaryEntity).Name}: Error syncing cahed requests",
                    ErrorLevel.Error, e);

                // An unexpected failure outside a single request, such as reading the cache, still
                // marks the repo as errored; the partial results are returned anyway.
                this._syncStatus = OfflineRepoSyncStatus.Error;
            }

            // If we encountered any errors (not including swallowed errors) on the sync
            // mark the offline repo sync status as error.
            if (results.HasErrors)
            {
                this._syncStatus = OfflineRepoSyncStatus.Error;
            }

            // Complete runs on every path that gets this far, including after errors, so callers
            // always receive finished results.
            results.Complete();

            return results;
        }

        public async Task<OfflineRepoBaseResult<TDetailEntity>> BaseHandleDeleteMediaRequest(
            Guid entityId,
            IUploadMediaRepo<TDetailEntity> repo,
            Guid mediaId,
            bool addToCache = true)
        {
            bool connectivityErrorOccured = false;

            try
            {
                // If online, attempt to delete from web
                if (this._isOnline)
                {
                    var entity = await repo.DeleteMedia(entityId, mediaId);

                    // Update cached version
                    using (var context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, entity);
                    }

                    return new OfflineRepoBaseResult<TDetailEntity>(
                        OfflineBaseHandleMethod.HandledOnline, entity);
                }
            }
            catch (Exception e)
            {
                // Only connectivity failures fall through to queueing; any other error propagates
                // to the caller and nothing is cached.
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    //Failed due to connectivity issues - record the error
                    connectivityErrorOccured = true;
                    // A failed call suggests the online flag may be stale, so a fresh connectivity
                    // check is queued.
                    this._onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw;
                }
            }

            // Reached when offline or after a connectivity failure. With addToCache false, both
            // cases fall to the Error result.
            if (addToCache && (!this._isOnline || connectivityErrorOccured))
            {
                // Create a cached request
                var dto = new CachedMediaUpdateDto(entityId, mediaId);

                // The assembly qualified type name is stored so the DTO can be deserialized to the
                // right type when the request is replayed.
                var request = new CachedRequest<TDetailEntity>()
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = BaseCacheRequestTypes.DeleteMedia.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    EntityId = dto.EntityId,
                    DtoTypeName = dto.GetType().AssemblyQualifiedName
                };

                await this.CacheRequest(request);

                // Update entity locally to remove media
                TDetailEntity entity;
                using (var context = this.GetContext())
                {
                    // The entity is re-read from the local store after caching and returned as is;
                    // this method does not change it itself.
                    entity = await this.GetLocalDetailByAsync(context, i => i.Id == entityId);
                }
                return new OfflineRepoBaseResult<TDetailEntity>(OfflineBaseHandleMethod.HandledOffline, entity);
            }

            // Also reached when the entity is not found online-side handling was skipped and
            // caching was disabled.
            return new OfflineRepoBaseResult<TDetailEntity>(OfflineBaseHandleMethod.Error, null);
        }
    }
}
