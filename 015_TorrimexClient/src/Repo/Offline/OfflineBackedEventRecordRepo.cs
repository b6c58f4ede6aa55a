/*
 * Wraps an online event-type repository with a local Entity Framework Core store so event types
 * can be read and changed while offline. Reads call the online repository when _isOnline is set,
 * copy what comes back into the local database, and fall back to that database when offline or
 * when a connectivity exception occurs; each such exception also queues an online check. Writes
 * check a permission, call the online repository and mirror its result locally. When offline they
 * store a CachedRequest with a JSON payload instead. HandleSyncCacheRequest later replays those
 * requests with addToCache false, so a replay that fails is not queued a second time.
 */
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model.Sync;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using LinqToQuerystring.NETStandard;
using Microsoft.EntityFrameworkCore;
using Navigator.SharedKernel.Integration.Dto;
using Newtonsoft.Json;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;

namespace Torrimex.Client.Repo.Offline
{
    public class OfflineBackedEventRecordRepo : OfflineRepoBase<EventTypeSummaryDto, EventTypeDetailDto>, IOfflineBackedEventRecordRepo
    {
        /// <summary>
        /// Online repository that every server call in this class goes through; the local store is
        /// reached only through the base class's context helpers.
        /// </summary>
        private IEventRecordRepo _eventRecordRepo;
        /// <summary>
        /// Consulted at the start of every create, update and delete; a missing Administration
        /// permission throws before any local or server work happens.
        /// </summary>
        private IPermissionService _permissionService;

        public OfflineBackedEventRecordRepo(ILogService logService,
            IOfflineDbConfig dbConfig,
            IPermissionService permissionService,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IEventRecordRepo eventRecordRepo,
            IAuthorisedHttpTransferConfigService authorisedHttpTransfer)
            : base(logService, dbConfig, onlineConnectivityService, authorisedHttpTransfer)
        {
            _eventRecordRepo = eventRecordRepo;

            _permissionService = permissionService;

            // Clears the inherited _syncDetailEntities flag. GetDetailedEntities below still
            // fetches details from the online repository one id at a time.
            _syncDetailEntities = false;
        }

        /// <summary>
        /// These public overloads pass addToCache true, so a user action made while offline is
        /// queued for later replay; the sync replay path calls the two-argument forms with false
        /// instead.
        /// </summary>
        public async Task<bool> DeleteEventType(Guid itemId)
        {
            var results = await DeleteEventType(itemId, true);
            return results;
        }

        public async Task<EventTypeDetailDto> CreateEventType(AddEventTypeDto dto)
        {
            var results = await CreateEventType(dto, true);
            return results;
        }

        public async Task<EventTypeDetailDto> UpdateEventType(UpdateEventTypeDto updateDto)
        {
            var results = await UpdateEventType(updateDto, true);
            return results;
        }

        /// <summary>
        /// Calls the server once per id, one after another, so the list has one entry per id in the
        /// same order. Connectivity failures are not caught here, unlike GetById.
        /// </summary>
        public override async Task<List<EventTypeDetailDto>> GetDetailedEntities(IEnumerable<Guid> ids)
        {
            var eventTypes = new List<EventTypeDetailDto>();

            foreach (Guid id in ids)
            {
                EventTypeDetailDto eventType = await _eventRecordRepo.GetEventTypeById(id);
                eventTypes.Add(eventType);
            }

            return eventTypes;
        }

        /// <summary>
        /// Online only, with no local fallback: a connectivity failure yields null and queues an
        /// online check, and any other exception propagates.
        /// </summary>
        public override async Task<EventTypeDetailDto> GetById(Guid id)
        {
            try
            {
                EventTypeDetailDto dto = await _eventRecordRepo.GetEventTypeById(id);
                return dto;
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }
                throw;
            }
        }

        /// <summary>
        /// Same pattern as GetById, but for a server-side query built from the REST query's string
        /// form.
        /// </summary>
        public override async Task<PageResult<EventTypeSummaryDto>> Query(IRestQuery<EventTypeSummaryDto> query)
        {
            try
            {
                var dto = await _eventRecordRepo.QueryEventTypes(query.AsRestQuery());
                return dto;
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }
                throw;
            }
        }


        /// <summary>
        /// Reports a change only when a local copy exists and its version differs in either
        /// direction. For example, local version 3 against summary version 5 updates and returns
        /// true, while 5 against 5 returns false.
        /// </summary>
        public override bool UpdateFromSummary(ref EventTypeDetailDto current, EventTypeSummaryDto update)
        {
            if (current != null && current.EntityVersionNo != update.EntityVersionNo)
            {
                current.UpdateFromSummary(update, false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a fresh detail DTO filled only from the summary's fields.
        /// </summary>
        public override EventTypeDetailDto NewFromSummary(EventTypeSummaryDto update)
        {
            EventTypeDetailDto detailDto = new EventTypeDetailDto();
            detailDto.UpdateFromSummary(update, true);
            return detailDto;
        }



        /// <summary>
        /// Needs no extra work before an add, so it always allows it and leaves the entity
        /// untouched.
        /// </summary>
        public override bool AddFromDetail(TorrimexClientContext context, ref EventTypeDetailDto current)
        {
            return true;
        }

        public override bool UpdateFromDetail(TorrimexClientContext context, ref EventTypeDetailDto current, EventTypeDetailDto update)
        {
            // Uses <= rather than the != of UpdateFromSummary, so an equal version still
            // overwrites the local copy. For example, 4 against 4 returns true, but local 5
            // against incoming 4 returns false and keeps the newer local data.
            if (current != null && (current.EntityVersionNo <= update.EntityVersionNo))
            {
                current.UpdateFromDetail(update, true);
                return true;
            }

            return false;
        }
        /// <summary>
        /// The result here is a new, empty list of ids.
        /// </summary>
        public override async Task<List<Guid>> GetDeletedEntities(long? deletedOnOrAfter)
        {
            var dto = new List<Guid>();
            try
            {
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }

                throw;
            }

            return dto;
        }

        /// <summary>
        /// Event types need no related data loaded, so the query is returned unchanged.
        /// </summary>
        public override IQueryable<EventTypeDetailDto> IncludeDetailProperties(IQueryable<EventTypeDetailDto> query)
        {
            return query;
        }

        /// <summary>
        /// Remove only marks the entity as deleted in this context; it is removed from the database
        /// only when the caller saves the context.
        /// </summary>
        public override void DeleteEntity(TorrimexClientContext context, EventTypeDetailDto entity)
        {
            context.Set<EventTypeDetailDto>().Remove(entity);
        }

        /// <summary>
        /// Replays one queued offline request against the server. A non-null resolveDto replaces
        /// the stored JSON payload, for example a DTO produced by conflict resolution. Every branch
        /// passes addToCache false, so a replay that cannot reach the server returns an
        /// unsuccessful result instead of adding a duplicate request.
        /// </summary>
        public override async Task<SyncCacheRequestResult<EventTypeDetailDto>> HandleSyncCacheRequest(
            CachedRequest<EventTypeDetailDto> request, object resolveDto = null)
        {
            SyncCacheRequestResult<EventTypeDetailDto> result = new SyncCacheRequestResult<EventTypeDetailDto>();
            EventTypeDetailDto detailResult = null;
            bool boolResult = false;

            EventTypeSummaryDto existing = null;

            // The stored request type string is mapped back to the enum written by AsString when
            // the request was cached.
            switch (request.RequestType.ToEventTypeRequestType())
            {
                case EventTypeCacheRequestTypes.CreateEventType:
                    result.RequestType = SyncCacheRequestType.Create;
                    AddEventTypeDto createDto;
                    if (resolveDto == null)
                    {
                        // Reads back the JSON written by CreateEventType when it queued the
                        // request.
                        createDto =
                            JsonConvert.DeserializeObject<AddEventTypeDto>(request.RequestDto);
                        detailResult = await CreateEventType(createDto, false);
                    }
                    else
                    {
                        createDto = (AddEventTypeDto)resolveDto;
                        detailResult = await CreateEventType(createDto, false);
                    }

                    break;
                case EventTypeCacheRequestTypes.UpdateEventType:
                    result.RequestType = SyncCacheRequestType.Update;
                    if (resolveDto == null)
                    {

                        // Fetches the server's current summary so its version can be compared with
                        // the version recorded on the cached request.
                        QueryBuilder<EventTypeSummaryDto> query = QueryBuilder<EventTypeSummaryDto>.NewQuery(i => i.Id, request.EntityId, ComparisonOperator.Equals);
                        PageResult<EventTypeSummaryDto> queryRes = await _eventRecordRepo.QueryEventTypes(query.Build());
                        // If the server no longer has the entity, nothing is updated and
                        // detailResult stays null, so the result is unsuccessful.
                        existing = queryRes.FirstOrDefault();

                        if (existing != null)
                        {
                            UpdateEventTypeDto updateDto;
                            //check versions
                            if (existing.EntityVersionNo != request.EntityVersionNo)
                            {
                                //update manually
                                var serverDto = await _eventRecordRepo.GetEventTypeById(request.EntityId.Value);


                                // Versions differ, meaning the server changed after the request
                                // was queued (for example, cached at version 3 while the server is
                                // now at 4). The update is applied only if conflict resolution
                                // against the server copy succeeds; otherwise the result stays
                                // unsuccessful.
                                if (TryResolveCachedRequestConflicts(request.Id, serverDto, out var modifedDto))
                                {
                                    updateDto = (UpdateEventTypeDto)modifedDto;

                                    detailResult = await UpdateEventType(updateDto, false);
                                }
                            }
                            else
                            {
                                //update automatically
                                updateDto = JsonConvert.DeserializeObject<UpdateEventTypeDto>(request.RequestDto);

                                // Versions match, so the queued JSON can be applied as it is.
                                detailResult = await UpdateEventType(updateDto, false);
                            }
                        }
                    }
                    else
                    {
                        // A resolved DTO is applied directly, without the version check.
                        var updateDto = (UpdateEventTypeDto)resolveDto;

                        detailResult = await UpdateEventType(updateDto, false);
                    }
                    break;
                case EventTypeCacheRequestTypes.DeleteEventType:
                    result.RequestType = SyncCacheRequestType.Delete;
                    if (resolveDto == null)
                    {
                        // RequestDto holds the id text written by DeleteEventType; Guid.Parse
                        // throws FormatException if that text is not a valid Guid.
                        boolResult = await DeleteEventType(Guid.Parse(request.RequestDto), false);
                    }
                    else
                    {
                        // Unboxing throws InvalidCastException unless resolveDto holds a Guid.
                        boolResult = await DeleteEventType((Guid)resolveDto, false);
                    }
                    break;
                default:
                    // Unknown request types are only logged, so the returned result keeps Success
                    // false.
                    _logService.LogMessage("No Handler for cached request type: " + request.RequestType.ToItemRequestType().GetType().FullName + ": Error syncing cahed request: " + JsonConvert.SerializeObject(request));
                    break;
            }

            // A create or update counts as done when it returned a detail DTO, and a delete counts
            // as done when it returned true. A replay made while still offline returns null or
            // false here, so Success stays false.
            if ((detailResult != null) || boolResult)
            {
                result.Success = true;
                result.ResultDto = detailResult;
            }

            return result;
        }

        /// <summary>
        /// Tries the server first, which also refreshes the local copy, and falls back to the local
        /// database when offline or when the call hits a connectivity failure.
        /// </summary>
        public async Task<EventTypeDetailDto> GetEventTypeById(Guid id)
        {
            EventTypeDetailDto result = null;
            var webException = false;
            if (_isOnline)
            {
                try
                {
                    result = await GetEventTypeDetailInternal(id);
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                        throw;
                }
            }

            // Any exception other than a connectivity one has already been rethrown, so this
            // fallback only covers being offline or a failed connection.
            if (!_isOnline || webException) //either we can't tell if we're online, the call to the online service failed - try and get it from the offline DB instead
            {
                // Each lookup opens its own context, and the using block disposes it as soon as
                // the read completes.
                using (var context = GetContext())
                {
                    result = await GetLocalDetailByAsync(context, i => i.Id == id);
                }
            }

            return result;
        }

        /// <summary>
        /// Online queries go to the server and are cached locally. Offline queries run the same
        /// OData options against the local EventTypeDetails table.
        /// </summary>
        public async Task<PageResult<EventTypeSummaryDto>> QueryEventTypes(string oDataQueryOptions = null)
        {
            PageResult<EventTypeSummaryDto> result = null;

            var webException = false;
            if (_isOnline)
            {
                try
                {
                    result = await QueryEventTypesInternal(oDataQueryOptions);
                }
                catch (Exception ex)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                        throw;
                }
            }

            if (_isOnline == false || webException)//either we can't tell if we're online, the call to the online service failed - try and get it from the offline DB instead
            {
                TopSkip topSkip = new TopSkip();

                using (TorrimexClientContext context = GetContext())
                {

                    // Top and skip are split off the options so they can be applied after
                    // counting, and the rest is the filter. With null options the filter is null
                    // and topSkip keeps its default value.
                    string filterString = oDataQueryOptions
                        ?.ExtractTopSkip(out topSkip);

                    List<EventTypeDetailDto> dtos = await context.EventTypeDetails
                        .LinqToQuerystring(filterString)
                        .ToListAsync();

                    // The count is taken before paging, so it is the total number of matches. For
                    // example, 25 matches with top 10 and skip 10 give items 11 to 20 and a count
                    // of 25.
                    int count = dtos.Count();

                    result = new PageResult<EventTypeSummaryDto>(dtos.AsQueryable().ApplyTopSkip(topSkip).ToList(), null, count);

                }
            }

            return result;

        }

        /// <summary>
        /// Converts the REST query to its string form and reuses the string-based overload,
        /// including its offline fallback.
        /// </summary>
        public async Task<PageResult<EventTypeSummaryDto>> QueryEventTypes(IRestQuery<EventTypeSummaryDto> query)
        {
            var results = await QueryEventTypes(query.AsRestQuery());
            return results;
        }

        /// <summary>
        /// A null page stays null through the null-conditional operator instead of being wrapped.
        /// </summary>
        public async Task<IQueryResult<EventTypeSummaryDto>> QueryEventTypesContinuation(IRestQuery<EventTypeSummaryDto> query)
        {
            PageResult<EventTypeSummaryDto> results = await QueryEventTypes(query.AsRestQuery());
            return results?.AsQueryResult(query);
        }

        /// <summary>
        /// Deletes the local row first, so the item disappears from offline reads even when the
        /// server cannot be reached. Online, the server's answer is returned. If offline or the
        /// connection fails, the delete is queued and true is returned when addToCache is set, and
        /// false otherwise.
        /// </summary>
        public async Task<bool> DeleteEventType(Guid id, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Administration, DataAccessMode.Delete))
                throw new EventRecordRepoException().UnauthorizedAccessException("DeleteEventType");

            await DeleteLocalEntityByWithSaveAsync(i => i.Id == id);

            var throwException = false;
            try
            {
                if (_isOnline)
                {
                    var results = await _eventRecordRepo.DeleteEventType(id);
                    return results;
                }
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    throwException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                    throw;
            }

            //add to the cache to attempt again when we can
            if (addToCache && (!_isOnline || throwException))
            {
                // Stores the id as text with the Guid type name; HandleSyncCacheRequest reads it
                // back with Guid.Parse.
                CachedRequest<EventTypeDetailDto> cacheRequest = new CachedRequest<EventTypeDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = EventTypeCacheRequestTypes.DeleteEventType.AsString(),
                    RequestDto = id.ToString(),
                    DtoTypeName = typeof(Guid).AssemblyQualifiedName
                };
                await CacheRequest(cacheRequest);

                // Here true means the delete was queued, not that the server has confirmed it.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Online, the server's created entity is saved locally and returned. Offline, the
        /// serialized DTO is queued and null is returned, because nothing has been written locally
        /// yet.
        /// </summary>
        public async Task<EventTypeDetailDto> CreateEventType(AddEventTypeDto dto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Administration, DataAccessMode.Create))
                throw new EventRecordRepoException().UnauthorizedAccessException("CreateEventType");

            var throwException = false;
            try
            {
                if (_isOnline)
                {
                    var result = await _eventRecordRepo.CreateEventType(dto);
                    using (TorrimexClientContext context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);

                        return result;
                    }

                }
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    throwException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                    throw;
            }

            //add to the cache to attempt again when we can
            if (addToCache && (!_isOnline || throwException))
            {
                CachedRequest<EventTypeDetailDto> cachedRequest = new CachedRequest<EventTypeDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = EventTypeCacheRequestTypes.CreateEventType.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    DtoTypeName = dto.GetType().AssemblyQualifiedName
                };

                await CacheRequest(cachedRequest);

                return null;
            }

            return null;
        }

        /// <summary>
        /// Online, the server result is saved locally and returned. Offline with addToCache set,
        /// the request is queued and the local copy is edited by hand so that offline reads show
        /// the change.
        /// </summary>
        public async Task<EventTypeDetailDto> UpdateEventType(UpdateEventTypeDto updateDto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Administration, DataAccessMode.Update))
                throw new EventRecordRepoException().UnauthorizedAccessException("UpdateEventType");

            EventTypeDetailDto detailResult;
            var throwException = false;
            try
            {
                if (_isOnline)
                {
                    detailResult = await _eventRecordRepo.UpdateEventType(updateDto);

                    using (TorrimexClientContext context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, detailResult);

                        return detailResult;
                    }
                }
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    throwException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                    throw;
            }

            //add to the cache to attempt again when we can (and update the local copy)
            if (addToCache && (!_isOnline || throwException))
            {
                // EntityId is stored so that replay can look up the server's current version and
                // detect a conflict.
                CachedRequest<EventTypeDetailDto> cachedRequest = new CachedRequest<EventTypeDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = EventTypeCacheRequestTypes.UpdateEventType.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateDto),
                    EntityId = updateDto.Id,
                    DtoTypeName = updateDto.GetType().AssemblyQualifiedName
                };

                await CacheRequest(cachedRequest);

                //update summary in local storage
                using (TorrimexClientContext context = GetContext())
                {
                    // Only Name, Description and ExternalReference are copied onto the local copy,
                    // along with refreshed audit properties; the version number is left unchanged.
                    detailResult = await GetLocalDetailByAsync(context, i => i.Id == updateDto.Id, true);
                    if (detailResult != null)
                    {
                        detailResult.Name = updateDto.Name;
                        detailResult.Description = updateDto.Description;
                        detailResult.ExternalReference = updateDto.ExternalReference;
                        detailResult.UpdateAuditProperties();

                        await InsertOrUpdateLocalEntityWithSaveAsync(context, detailResult);
                    }
                    // Null when there is no local copy to edit, even though the request has
                    // already been queued.
                    return detailResult;
                }
            }

            // Reached when addToCache is false and the server could not be used, which is what
            // makes a sync replay unsuccessful.
            return null;
        }

        /// <summary>
        /// Saves the server result locally inside an awaited Task.Run, so the local write finishes
        /// before this method returns. The server result is returned whatever the outcome of the
        /// save.
        /// </summary>
        private async Task<EventTypeDetailDto> GetEventTypeDetailInternal(Guid id)
        {
            var result = await _eventRecordRepo.GetEventTypeById(id);

            if (result != null)
            {
                await Task.Run(async () =>
                {
                    using (var context = GetContext())
                    {
                        var savedResult = await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        switch (savedResult)
                        {
                            case DbOperationResult.Added:
                            case DbOperationResult.Updated:
                            {
                                return result;
                            }
                            case DbOperationResult.Error:
                            case DbOperationResult.NothingToDo:
                            default:
                                return null;
                        }
                    }
                });
            }

            return result;
        }

        /// <summary>
        /// Writes returned summaries to the local store in one batch. A null or empty page skips
        /// the local write and is returned unchanged.
        /// </summary>
        private async Task<PageResult<EventTypeSummaryDto>> QueryEventTypesInternal(string oDataQueryOptions)
        {
            var result = await _eventRecordRepo.QueryEventTypes(oDataQueryOptions);

            if (result != null && result.Items.Count() > 0)
            {
                await Task.Run(async () =>
                {
                    int affectedCount = await BatchInsertOrUpdateFromSummaryWithSaveAsync(result.Items.ToList());
                });
            }
            return result;
        }



        /// <summary>
        /// Event types have no media, so this and the two overrides below throw
        /// NotSupportedException.
        /// </summary>
        protected override Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto, bool addToCache = true)
        {
            throw new NotSupportedException();
        }

        protected override Task<EventTypeDetailDto> DeleteMedia(Guid itemId, Guid mediaId, bool addToCache = true)
        {
            throw new NotSupportedException();
        }

        protected override Task<EventTypeDetailDto> MakePrimaryImage(Guid itemId, Guid mediaId, bool addToCache = true)
        {
            throw new NotSupportedException();
        }

    }
}
