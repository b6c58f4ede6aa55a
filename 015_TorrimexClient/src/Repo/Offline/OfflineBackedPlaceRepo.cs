/*
 * Wraps a remote place repository with a local Entity Framework cache, so that place reads and
 * edits keep working while the client is offline. Each public read or write method checks a
 * permission. When the inherited online flag is set, it then calls the remote repository and
 * writes any returned place into the local store. A connectivity failure queues an online check
 * and falls through to the offline path, where reads come from the local store and writes are
 * serialised into cached requests, with the local copy patched for updates. HandleSyncCacheRequest
 * later replays those requests through the same methods with addToCache false, so a replay that
 * fails again reports failure instead of being queued a second time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model.Sync;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Client.Exceptions;
using Melvetor.Squid.Contract;
using Melvetor.Squid.Logging.Contract;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using LinqToQuerystring.NETStandard;

namespace Torrimex.Client.Repo.Offline
{
    /// <summary>
    /// Place-specific subclass of the offline repository base: PlaceSummaryDto is the listing
    /// shape, and PlaceDetailDto is the shape stored locally and returned from writes.
    /// </summary>
    public class OfflineBackedPlaceRepo : OfflineRepoBase<PlaceSummaryDto, PlaceDetailDto>, IOfflineBackedPlaceRepo
    {
        /// <summary>
        /// Remote place repository; every online call and every conflict lookup during sync goes
        /// through it.
        /// </summary>
        private IPlaceRepo _placeRepo;
        /// <summary>
        /// Offline-capable template repository, used only to fill in the template name when
        /// UpdatePlace patches the local copy offline.
        /// </summary>
        private IOfflineBackedTemplateRepo _offlineTemplateRepo;
        /// <summary>
        /// Consulted before each write, and before the local reads in GetPlaceById and QueryPlaces;
        /// a failed check throws before any remote or local work starts.
        /// </summary>
        private IPermissionService _permissionService;

        /// <summary>
        /// Hands logging, database config, connectivity and authorised transfer services to the
        /// base and keeps the place-specific collaborators.
        /// </summary>
        public OfflineBackedPlaceRepo(ILogService logService, IOfflineDbConfig dbConfig, IPermissionService permissionService, ITorrimexOnlineConnectivityService onlineConnectivityService, IPlaceRepo placeRepo, IOfflineBackedTemplateRepo offlineTemplateRepo, IAuthorisedHttpTransferConfigService authorisedHttpTransfer) :
            base(logService, dbConfig, onlineConnectivityService, authorisedHttpTransfer)
        {
            _placeRepo = placeRepo;
            _offlineTemplateRepo = offlineTemplateRepo;
            _permissionService = permissionService;
        }

        /// <summary>
        /// The interface entry points below forward with addToCache set to true, so a call made
        /// without a connection is queued for later sync.
        /// </summary>
        public async Task<bool> Delete(Guid itemId)
        {
            return await Delete(itemId, true);
        }

        public async Task<PlaceDetailDto> CreatePlace(AddPlaceDto item)
        {
            return await CreatePlace(item, true);
        }

        public async Task<PlaceDetailDto> UpdatePlace(UpdatePlaceDto updateDto)
        {
            return await UpdatePlace(updateDto, true);
        }

        public async Task<PlaceDetailDto> UpdatePlaceTag(UpdatePlaceTagDto updateDto)
        {
            return await UpdatePlaceTag(updateDto, true);
        }

        public async Task<PlaceDetailDto> UpdatePlaceGeoZone(UpdatePlaceGeoZoneDto updateDto)
        {
            return await UpdatePlaceGeoZone(updateDto, true);
        }

        public async Task<bool> AddPlaceEventRecord(AddEventRecordDto addDto)
        { 
            return await AddPlaceEventRecord(addDto, true);
        }

        /// <summary>
        /// Fetches full details for a batch of ids in one remote call; unlike the other remote
        /// reads here, connectivity exceptions are not caught and reach the caller.
        /// </summary>
        public override async Task<List<PlaceDetailDto>> GetDetailedEntities(IEnumerable<Guid> ids)
        {
            var getDetailedPlaces = new GetDetailedPlacesDto() { PlaceIds = ids.ToList() };
            var result = await _placeRepo.GetDetailedPlaces(getDetailedPlaces);

            return result;
        }

        /// <summary>
        /// Base-class lookup that goes straight to the remote repository without touching the local
        /// store; a connectivity failure queues an online check and yields null, while any other
        /// exception is rethrown.
        /// </summary>
        public override async Task<PlaceDetailDto> GetById(Guid id)
        {
            try
            {
                return await _placeRepo.GetPlaceById(id);
            }
            catch (Exception e)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }

                throw;
            }
        }

        public override async Task<PageResult<PlaceSummaryDto>> Query(IRestQuery<PlaceSummaryDto> query)
        {
            try
            {
                // AsRestQuery turns the typed query into the query string form the remote
                // repository accepts; connectivity failures below give null rather than an empty
                // page.
                return await _placeRepo.QueryPlaces(query.AsRestQuery());
            }
            catch (Exception e)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }

                throw;
            }
        }

        /// <summary>
        /// Applies a summary onto an existing stored detail only when the version numbers differ,
        /// and returns true to signal a change. Example: stored version 4 and summary version 5
        /// updates and returns true, while equal versions, or no stored detail, return false and
        /// change nothing.
        /// </summary>
        public override bool UpdateFromSummary(ref PlaceDetailDto current, PlaceSummaryDto update)
        {
            if (current != null && current.EntityVersionNo != update.EntityVersionNo)
            {
                current.UpdateFromSummary(update, false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a fresh detail from a summary for a place not yet stored locally; it passes true
        /// as the second argument where UpdateFromSummary above passes false.
        /// </summary>
        public override PlaceDetailDto NewFromSummary(PlaceSummaryDto update)
        {
            var result = new PlaceDetailDto();
            result.UpdateFromSummary(update, true);

            return result;
        }

        /// <summary>
        /// Nothing place-specific is needed when a detail is added, so it always accepts.
        /// </summary>
        public override bool AddFromDetail(TorrimexClientContext context, ref PlaceDetailDto current)
        {
            return true;
        }

        /// <summary>
        /// Accepts a detail when the stored version is not newer than the incoming one. Example:
        /// stored 5 with incoming 5 or 6 applies, while stored 6 with incoming 5 returns false. The
        /// &lt;= test, unlike the != in UpdateFromSummary, lets an equal-version detail still
        /// overwrite the stored copy.
        /// </summary>
        public override bool UpdateFromDetail(TorrimexClientContext context, ref PlaceDetailDto current, PlaceDetailDto update)
        {
            if (current != null && current.EntityVersionNo <= update.EntityVersionNo)
            {
                current.UpdateFromDetail(update, true);

                // clean up dependent sub lists if they are null from sync operations
                OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.EntityExtendedProperties, current.PlaceExtendedPropertyList);
                // Options hang off each extended property, as the ThenInclude in
                // IncludeDetailProperties shows, so they get their own pruning pass against the
                // EpOptions set.
                OfflineRepoBaseHelpers.RemoveDeletedEpOptions(context.EpOptions, current.PlaceExtendedPropertyList);
                OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.Tags, current.PlaceTagList);
                OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.PlaceGeoCoordinates, current.GeoCoordinatesList);
                OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.Media, current.Media);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns ids the remote repository reports as deleted on or after the given value; a
        /// connectivity failure queues an online check and returns null rather than an empty list.
        /// </summary>
        public override async Task<List<Guid>> GetDeletedEntities(long? deletedOnOrAfter)
        {
            try
            {
                return await _placeRepo.GetDeletedPlaces(deletedOnOrAfter);
            }
            catch (Exception e)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }

                throw;
            }
        }

        /// <summary>
        /// Eager-loads the same child collections that UpdateFromDetail prunes, plus each extended
        /// property's options, so that pruning and local edits see the stored children.
        /// </summary>
        public override IQueryable<PlaceDetailDto> IncludeDetailProperties(IQueryable<PlaceDetailDto> query)
        {
            return query.Include(x => x.PlaceExtendedPropertyList).ThenInclude(e => e.EpOptions)
                .Include(x => x.PlaceTagList).Include(x => x.GeoCoordinatesList).Include(x => x.Media);
        }

        /// <summary>
        /// Only marks the entity for removal in the given context; no save happens here.
        /// </summary>
        public override void DeleteEntity(TorrimexClientContext context, PlaceDetailDto entity)
        {
            context.Set<PlaceDetailDto>().Remove(entity);
        }

        /// <summary>
        /// Replays one cached offline request against the server. A non-null resolveDto is an
        /// already-resolved payload that replaces the stored JSON and skips the version check. For
        /// updates without it, the place's current server summary is fetched and its version is
        /// compared with the version recorded on the request. A mismatch goes through
        /// TryResolveCachedRequestConflicts, and a place missing on the server leaves the result
        /// unset. Every call passes addToCache false.
        /// </summary>
        public override async Task<SyncCacheRequestResult<PlaceDetailDto>> HandleSyncCacheRequest(CachedRequest<PlaceDetailDto> request, object resolveDto = null)
        {
            var result = new SyncCacheRequestResult<PlaceDetailDto>();
            // Holds the server's summary for the place being updated; it is used only for the
            // version comparison.
            PlaceSummaryDto current = null;

            // these variables will contain the synced dto returns from calls to the API
            PlaceDetailDto detailResult = null;
            // Delete and event-record replays report success through this flag instead of a
            // returned detail.
            bool boolResult = false;

            // required for cached request types requiring check for dto update conflicts
            QueryBuilder<PlaceSummaryDto> query = null;

            // The stored request type string is mapped back to the place request enum; a type with
            // no case falls to the default branch and stays unsuccessful.
            switch (request.RequestType.ToPlaceRequestType())
            {
                case (PlaceCacheRequestTypes.CreatePlace):
                    result.RequestType = SyncCacheRequestType.Create;
                    if (resolveDto == null)
                    {
                        // Create requests carry no EntityId, because CreatePlace does not set one,
                        // so there is no server version to compare against.
                        detailResult = await CreatePlace(JsonConvert.DeserializeObject<AddPlaceDto>(request.RequestDto), false);
                    }
                    else
                    {
                        detailResult = await CreatePlace((AddPlaceDto)resolveDto, false);
                    }
                    break;
                case (PlaceCacheRequestTypes.UpdatePlace):
                    result.RequestType = SyncCacheRequestType.Update;

                    if (resolveDto == null)
                    {
                        // Looks the place up by id through the summary query; FirstOrDefault gives
                        // null when the place no longer exists on the server, and then no update
                        // is sent.
                        query = QueryBuilder<PlaceSummaryDto>.NewQuery(i => i.Id, request.EntityId, ComparisonOperator.Equals);
                        var places = await _placeRepo.QueryPlaces(query.Build());
                        current = places.FirstOrDefault();

                        if (current != null)
                        {
                            // Example: the request was cached against version 3 but the server now
                            // reports 4, so sending the stored payload could overwrite a newer
                            // change, and conflict resolution decides what, if anything, is sent.
                            if (current.EntityVersionNo != request.EntityVersionNo)
                            {
                                // If resolution fails, detailResult stays null and the replay is
                                // reported as unsuccessful.
                                if (TryResolveCachedRequestConflicts(request.Id, await _placeRepo.GetPlaceById(request.EntityId.Value), out var resolvedDto))
                                    detailResult = await UpdatePlace((UpdatePlaceDto)resolvedDto, false);
                            }
                            else
                            {
                                // Versions match, so the originally cached payload is sent
                                // unchanged.
                                detailResult = await UpdatePlace(JsonConvert.DeserializeObject<UpdatePlaceDto>(request.RequestDto), false);
                            }
                        }
                    }
                    else
                    {
                        detailResult = await UpdatePlace((UpdatePlaceDto)resolveDto, false);
                    }

                    break;
                case (PlaceCacheRequestTypes.UpdatePlaceTag):
                    result.RequestType = SyncCacheRequestType.Update;

                    if (resolveDto == null)
                    {
                        // Same version-checked flow as the UpdatePlace case, using the tag payload
                        // type.
                        query = QueryBuilder<PlaceSummaryDto>.NewQuery(i => i.Id, request.EntityId, ComparisonOperator.Equals);
                        var places = await _placeRepo.QueryPlaces(query.Build());
                        current = places.FirstOrDefault();

                        if (current != null)
                        {
                            if (current.EntityVersionNo != request.EntityVersionNo)
                            {
                                if (TryResolveCachedRequestConflicts(request.Id, await _placeRepo.GetPlaceById(request.EntityId.Value), out var resolvedDto))
                                    detailResult = await UpdatePlaceTag((UpdatePlaceTagDto)resolvedDto, false);
                            }
                            else
                            {
                                detailResult = await UpdatePlaceTag(JsonConvert.DeserializeObject<UpdatePlaceTagDto>(request.RequestDto), false);
                            }
                        }
                    }
                    else
                    {
                        detailResult = await UpdatePlaceTag((UpdatePlaceTagDto)resolveDto, false);
                    }

                    break;
                case (PlaceCacheRequestTypes.UpdatePlaceGeoZone):
                    result.RequestType = SyncCacheRequestType.Update;

                    if (resolveDto == null)
                    {
                        // Same version-checked flow, using the geo zone payload type.
                        query = QueryBuilder<PlaceSummaryDto>.NewQuery(i => i.Id, request.EntityId, ComparisonOperator.Equals);
                        var places = await _placeRepo.QueryPlaces(query.Build());
                        current = places.FirstOrDefault();

                        if (current != null)
                        {
                            if (current.EntityVersionNo != request.EntityVersionNo)
                            {
                                if (TryResolveCachedRequestConflicts(request.Id, await _placeRepo.GetPlaceById(request.EntityId.Value), out var resolvedDto))
                                    detailResult = await UpdatePlaceGeoZone((UpdatePlaceGeoZoneDto)resolvedDto, false);
                            }
                            else
                            {
                                detailResult = await UpdatePlaceGeoZone(JsonConvert.DeserializeObject<UpdatePlaceGeoZoneDto>(request.RequestDto), false);
                            }
                        }
                    }
                    else
                    {
                        detailResult = await UpdatePlaceGeoZone((UpdatePlaceGeoZoneDto)resolveDto, false);
                    }

                    break;
                case (PlaceCacheRequestTypes.DeletePlace):
                    result.RequestType = SyncCacheRequestType.Delete;

                    if (resolveDto == null)
                    {
                        // Delete requests store the bare place id as their payload, so it is
                        // parsed with Guid.Parse instead of being deserialised from JSON.
                        boolResult = await Delete(Guid.Parse(request.RequestDto), false);
                    }
                    else
                    {
                        boolResult = await Delete((Guid)resolveDto, false);
                    }

                    break;
                case (PlaceCacheRequestTypes.AddPlaceEventRecord):
                    result.RequestType = SyncCacheRequestType.Create;
                    if (resolveDto == null)
                    {
                        // Event records, like creates, carry no EntityId and are sent without a
                        // version check.
                        boolResult = await AddPlaceEventRecord(JsonConvert.DeserializeObject<AddEventRecordDto>(request.RequestDto), false);
                    }
                    else
                    {
                        boolResult = await AddPlaceEventRecord((AddEventRecordDto)resolveDto, false);
                    }

                    break;
                default:
                    // An unknown type is logged with the whole serialised request, and the result
                    // stays unsuccessful.
                    _logService.LogMessage($"No Handler for cached request type: {request.RequestType.ToItemRequestType().GetType().FullName}: Error syncing cahed request: {JsonConvert.SerializeObject(request)}");
                    break;
            }
            
            // request succeeded with http response
            if (detailResult != null || boolResult)
            {
                // With addToCache false, a connectivity failure during replay makes the methods
                // above return null or false, so Success stays false and the request is not
                // counted as synced.
                result.Success = true;
                result.ResultDto = detailResult;
            }

            return result;
        }

        /// <summary>
        /// Online, reads through GetPlaceDetailInternal, which also refreshes the local copy;
        /// offline, or after a connectivity failure, answers from the local store instead. Only the
        /// local path checks read permission here, and a place missing locally gives null.
        /// </summary>
        public async Task<PlaceDetailDto> GetPlaceById(Guid id)
        {
            PlaceDetailDto result = null;
            // Set when the remote call failed for connectivity reasons, so the same call falls
            // back to the local store instead of failing.
            var webException = false;

            if (_isOnline)
            {
                try
                {
                    result = await GetPlaceDetailInternal(id);
                }
                catch (Exception e)
                {
                    // get invoked here, from when connectivity test has been requested and the client has gone offline, again ODataService is not tollerant of exceptions
                    if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // Taken when offline from the start, or when the online attempt just lost its
            // connection.
            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Place, DataAccessMode.Read))
                {
                    throw new PlaceRepoException().UnauthorizedAccessException("GetPlaceById");
                }

                using (var context = GetContext())
                {
                    result = await GetLocalDetailByAsync(context, i => i.Id == id);
                }
            }

            return result;
        }

        /// <summary>
        /// Online, runs the query string remotely and merges the returned summaries into the local
        /// store; offline, applies the same query string to the local PlaceDetails set.
        /// </summary>
        public async Task<PageResult<PlaceSummaryDto>> QueryPlaces(string oDataQueryOptions = null)
        {
            PageResult<PlaceSummaryDto> result = null;
            var webException = false;

            if (_isOnline)
            {
                try
                {
                    result = await QueryPlacesInternal(oDataQueryOptions);
                }
                catch (Exception e)
                {
                    // get invoked here, from when connectivity test has been requested and the client has gone offline, again ODataService is not tollerant of exceptions
                    if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Place, DataAccessMode.Read))
                {
                    throw new PlaceRepoException().UnauthorizedAccessException("QueryPlaces");
                }

                // Default paging that stays in effect when the options carry no top or skip, or
                // when the options string is null.
                var topSkip = new TopSkip();

                using (var context = GetContext())
                {
                    // Top and skip are taken out of the query string before it is applied, so
                    // filtering runs on the query first and paging is applied afterwards to the
                    // materialised list.
                    var queryable = context.PlaceDetails.LinqToQuerystring(oDataQueryOptions?.ExtractTopSkip(out topSkip), false);
                    var list = await queryable.ToListAsync();
                    // The match count before paging becomes the page result's count. Example: 50
                    // local matches with top 10 and skip 20 return items 21 to 30 with a count of
                    // 50.
                    var limitationCount = list.Count();
                    // Local results carry no next-page value, so null is passed for it.
                    result = new PageResult<PlaceSummaryDto>(list.AsQueryable().ApplyTopSkip(topSkip)
                        .ToList(), null, limitationCount);
                }
            }

            return result;
        }

        public async Task<PageResult<PlaceSummaryDto>> QueryPlaces(IRestQuery<PlaceSummaryDto> query)
        {
            return await QueryPlaces(query.AsRestQuery());
        }

        /// <summary>
        /// Wraps a page into a continuation-capable result; a null page passes through as null.
        /// </summary>
        public async Task<IQueryResult<PlaceSummaryDto>> QueryPlacesContinuation(IRestQuery<PlaceSummaryDto> query)
        {
            var result = await QueryPlaces(query.AsRestQuery());
            return result?.AsQueryResult(query);
        }

        /// <summary>
        /// Removes the place from the local store first, whatever the connectivity, then deletes
        /// remotely when online. Returns the remote result when online, true when the delete was
        /// queued offline, and false when offline with addToCache false.
        /// </summary>
        public async Task<bool> Delete(Guid id, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Place, DataAccessMode.Delete))
            {
                throw new PlaceRepoException().UnauthorizedAccessException("DeletePlace");
            }

            // delete the entity from the local cahce set immediately, in the event of any further requests that may modify the db via the DbContext ChangeTracker not resolving the entity deletion
            await DeleteLocalEntityByWithSaveAsync(i => i.Id == id);

            var webException = false;
            if (_isOnline)
            {
                try
                {
                    // A false remote result is returned as is; the local row is already gone
                    // either way.
                    return await _placeRepo.Delete(id);
                }
                catch (Exception e)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // Queued only when offline or when the remote call just lost its connection; replays
            // pass addToCache false, so they never queue again.
            if (addToCache && (!_isOnline || webException))
            {
                // The payload is the id string and the type name is Guid, matching the Guid.Parse
                // in HandleSyncCacheRequest.
                var request = new CachedRequest<PlaceDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = PlaceCacheRequestTypes.DeletePlace.AsString(),
                    RequestDto = id.ToString(),
                    DtoTypeName = typeof(System.Guid).AssemblyQualifiedName
                };

                await CacheRequest(request);
                // True here means the delete was queued, not that the server confirmed it.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Online, creates the place remotely and stores the returned detail locally. Offline, the
        /// request is queued but nothing is added to the local store, and null is returned in every
        /// offline case.
        /// </summary>
        public async Task<PlaceDetailDto> CreatePlace(AddPlaceDto dto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Place, DataAccessMode.Add))
            {
                throw new PlaceRepoException().UnauthorizedAccessException("CreatePlace");
            }

            var webException = false;
            if (_isOnline)
            {
                try
                {
                    var result = await _placeRepo.CreatePlace(dto);

                    using (var context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
                catch (Exception e)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // No EntityId is recorded, since the place has no server copy yet; replays of this
            // request therefore skip the version check.
            if (addToCache && (!_isOnline || webException))
            {
                var request = new CachedRequest<PlaceDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = PlaceCacheRequestTypes.CreatePlace.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    DtoTypeName = dto.GetType().AssemblyQualifiedName
                };

                await CacheRequest(request);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Online, the remote result is stored locally and returned. Offline, the request is queued
        /// and the local copy is patched with the new tags; the patched copy is returned, or null
        /// when the place is not stored locally.
        /// </summary>
        public async Task<PlaceDetailDto> UpdatePlaceTag(UpdatePlaceTagDto updateDto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Place, DataAccessMode.Write))
            {
                throw new PlaceRepoException().UnauthorizedAccessException("UpdatePlaceTag");
            }

            var webException = false;
            PlaceDetailDto result;
            if (_isOnline)
            {
                try
                {
                    result = await _placeRepo.UpdatePlaceTag(updateDto);

                    using (var context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
                catch (Exception e)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            if (addToCache && (!_isOnline || webException))
            {
                var request = new CachedRequest<PlaceDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = PlaceCacheRequestTypes.UpdatePlaceTag.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateDto),
                    EntityId = updateDto.Id,
                    DtoTypeName = updateDto.GetType().AssemblyQualifiedName
                };

                // The request is queued before the local patch, so the server-bound change is
                // recorded even when no local copy is found.
                await CacheRequest(request);

                // update local copy of resource to get around aporactiveTasks after submit strategy
                using (var context = GetContext())
                {
                    result = await GetLocalDetailByAsync(context, i => i.Id == updateDto.Id, true);

                    if (result != null)
                    {
                        // update linked entities
                        result.PlaceTagList.UpdateTagList(updateDto.PlaceTagList, result);
                        // Tags marked deleted by the list update are removed from the context's
                        // Tags set, so they are dropped on save.
                        OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.Tags, result.PlaceTagList);

                        // The place's own tag fields mirror its first tag not marked deleted, and
                        // both become null when every tag is deleted. Example: tags A (deleted)
                        // and B take TagNumber and TagType from B.
                        result.TagNumber = result.PlaceTagList.FirstOrDefault(x => x.DbState != TrackingState.Deleted)?.TagNumber;
                        result.TagType = result.PlaceTagList.FirstOrDefault(x => x.DbState != TrackingState.Deleted)?.TagType;

                        // update interceptable audit properties
                        result.UpdateAuditProperties();

                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Same online and offline pattern as UpdatePlaceTag, except that offline only the geo
        /// coordinates of the local copy are patched.
        /// </summary>
        public async Task<PlaceDetailDto> UpdatePlaceGeoZone(UpdatePlaceGeoZoneDto updateDto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Place, DataAccessMode.Write))
            {
                throw new PlaceRepoException().UnauthorizedAccessException("UpdatePlaceGeoZone");
            }

            var webException = false;
            PlaceDetailDto result;
            if (_isOnline)
            {
                try
                {
                    result = await _placeRepo.UpdatePlaceGeoZone(updateDto);

                    using (var context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
                catch (Exception e)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            if (addToCache && (!_isOnline || webException))
            {
                var request = new CachedRequest<PlaceDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = PlaceCacheRequestTypes.UpdatePlaceGeoZone.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateDto),
                    EntityId = updateDto.Id,
                    DtoTypeName = updateDto.GetType().AssemblyQualifiedName
                };

                await CacheRequest(request);

                // update local copy of resource to get around aporactiveTasks after submit strategy
                using (var context = GetContext())
                {
                    result = await GetLocalDetailByAsync(context, i => i.Id == updateDto.Id, true);

                    if (result != null)
                    {
                        // update linked entities
                        result.UpdateGeoCoordinates(updateDto.GeoCoordinatesList);

                        // update interceptable audit properties
                        result.UpdateAuditProperties();

                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Same pattern again; offline, the local copy takes the new name, description, parent and
        /// template, and its extended properties are merged before saving.
        /// </summary>
        public async Task<PlaceDetailDto> UpdatePlace(UpdatePlaceDto updateDto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Place, DataAccessMode.Write))
            {
                throw new PlaceRepoException().UnauthorizedAccessException("UpdatePlace");
            }

            var webException = false;
            PlaceDetailDto result;
            if (_isOnline)
            {
                try
                {
                    result = await _placeRepo.UpdatePlace(updateDto);

                    using (var context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }

                    return result;
                }
                catch (Exception e)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            if (addToCache && (!_isOnline || webException))
            {
                var request = new CachedRequest<PlaceDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = PlaceCacheRequestTypes.UpdatePlace.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateDto),
                    EntityId = updateDto.Id,
                    DtoTypeName = updateDto.GetType().AssemblyQualifiedName
                };

                await CacheRequest(request);

                // update local copy of resource to get around aporactiveTasks after submit strategy
                using (var context = GetContext())
                {
                    result = await GetLocalDetailByAsync(context, i => i.Id == updateDto.Id, true);

                    if (result != null)
                    {
                        // update nullable properties
                        result.Name = updateDto.Name;
                        result.Description = updateDto.Description;
                        result.ParentPlaceId = updateDto.ParentPlaceId;

                        // update linked entities
                        if (updateDto.ParentPlaceId.HasValue)
                        {
                            // The parent's name comes only from the local store, so a parent not
                            // stored locally leaves ParentPlaceName null.
                            var parent =
                                await GetLocalDetailByAsync(context, i => i.Id == updateDto.ParentPlaceId.Value);
                            result.ParentPlaceName = parent?.Name;
                        }
                        else
                        {
                            // No parent is stored as an empty name rather than null.
                            result.ParentPlaceName = "";
                        }

                        result.TemplateId = updateDto.TemplateId;
                        var template = await _offlineTemplateRepo.GetTemplateById(result.TemplateId);
                        // A template the offline repository cannot find leaves TemplateName null.
                        result.TemplateName = template?.Name;

                        result.PlaceExtendedPropertyList.UpdateExtendedProperties(updateDto.PlaceExtendedPropertyList, result);
                        // Extended properties removed by the merge are dropped from the context
                        // set, so they are deleted on save.
                        OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.EntityExtendedProperties, result.PlaceExtendedPropertyList);
                        
                        // update interceptable audit properties
                        result.UpdateAuditProperties();

                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Public variant of GetDeletedEntities that first checks read permission; it always goes
        /// to the remote repository, with no local fallback, and returns null when the connection
        /// is lost.
        /// </summary>
        public async Task<List<Guid>> GetDeletedPlaces(long? deletedOnOrAfter)
        {
            if (!_permissionService.HasPermission(PermissionModule.Place, DataAccessMode.Read))
            {
                throw new PlaceRepoException().UnauthorizedAccessException("GetDeletedPlaces");
            }

            try
            {
                return await _placeRepo.GetDeletedPlaces(deletedOnOrAfter);
            }
            catch (Exception e)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }

                throw;
            }
        }

        /// <summary>
        /// Finds the stored place whose geo zone polygon contains the point, reading only the local
        /// store, so the result does not depend on connectivity. When several zones contain the
        /// point, the one with the lowest Priority value wins and ties keep the first found.
        /// Example: matches with priorities 3, 1 and 1 return the first place with priority 1.
        /// Returns null when no zone contains the point.
        /// </summary>
        public async Task<PlaceDetailDto> GetPlaceFromGpsPoint(double latitude, double longitude)
        {
            var places = await GetPlacesWithGeoZones();

            PlaceDetailDto resultPlace = null;

            foreach (var placeDetail in places)
            {
                // Vertices are sorted by SequenceNumber, so consecutive points form the polygon's
                // edges in their stored order.
                var gpsData = placeDetail.GeoCoordinatesList.OrderBy(x => x.SequenceNumber).ToList();

                if (!OfflinePlaceRepoHelpers.IsPointInPolygon(latitude, longitude, gpsData)) continue;

                // strategy for when GPS point falls in mutiple place geo zones - return Geo Zone with the highest priority
                if (resultPlace != null && !(placeDetail.Priority < resultPlace.Priority)) continue;
                // A candidate replaces the current pick only when its Priority is strictly lower,
                // so a lower number counts as the higher priority.
                resultPlace = placeDetail;
            }

            return resultPlace;
        }

        /// <summary>
        /// Online, sends the event record remotely and returns that result; offline, queues it and
        /// returns true, or returns false when addToCache is false. Nothing is written to the local
        /// store.
        /// </summary>
        public async Task<bool> AddPlaceEventRecord(AddEventRecordDto dto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Place, DataAccessMode.Write))
            {
                throw new PersonRepoException().UnauthorizedAccessException("AddPlaceEventRecord");
            }

            var webException = false;
            if (_isOnline)
            {
                try
                {
                    return await _placeRepo.AddPlaceEventRecord(dto);
                }
                catch (Exception e)
                {
                    if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                    {
                        webException = true;
                        _onlineConnectivityService.QueueOnlineCheck();
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            if (addToCache && (!_isOnline || webException))
            {
                var request = new CachedRequest<PlaceDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = PlaceCacheRequestTypes.AddPlaceEventRecord.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    DtoTypeName = dto.GetType().AssemblyQualifiedName
                };

                await CacheRequest(request);

                return true;
            }

            return false;
        }

        /// <summary>
        /// When the remote repository returns a place, it is written to the local store so later
        /// offline reads can find it.
        /// </summary>
        private async Task<PlaceDetailDto> GetPlaceDetailInternal(Guid id)
        {
            var place = await _placeRepo.GetPlaceById(id);

            if (place != null)
            {
                using (var context = GetContext())
                {
                    await InsertOrUpdateLocalEntityWithSaveAsync(context, place);
                }
            }

            return place;
        }

        /// <summary>
        /// Remote query whose returned summaries are batch-merged into the local store before the
        /// page is returned.
        /// </summary>
        private async Task<PageResult<PlaceSummaryDto>> QueryPlacesInternal(string oDataQueryOptions)
        {
            var result = await _placeRepo.QueryPlaces(oDataQueryOptions);

            if (result != null)
            {
                await BatchInsertOrUpdateFromSummaryWithSaveAsync(result.Items.ToList());
            }

            return result;
        }

        /// <summary>
        /// Loads local places with more than one coordinate, with all detail children included, as
        /// candidates for the point-in-polygon test.
        /// </summary>
        private async Task<IList<PlaceDetailDto>> GetPlacesWithGeoZones()
        {
            using (var context = GetContext())
            {
                var queryable = IncludeDetailProperties(context.PlaceDetails).Where(p => p.GeoCoordinatesList.Count > 1);
                var result = await queryable.ToListAsync();

                return result;
            }
        }

        /// <summary>
        /// Upload entry point for a file stream; it is queued through the base UploadMedia when
        /// offline.
        /// </summary>
        public async Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto)
        {
            return await UploadMedia(inputStream, fullFilePath, mediaDto, true);
        }

        /// <summary>
        /// Hyperlinks reuse the media upload path with no stream and no file path, so only mediaDto
        /// is passed on.
        /// </summary>
        public async Task<bool> UploadHyperlink(UploadMediaDto mediaDto)
        {
            return await this.UploadMedia(null, null, mediaDto, true);
        }

        /// <summary>
        /// Checks write permission, then hands the upload and the remote place repository to the
        /// base implementation.
        /// </summary>
        protected override async Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Place, DataAccessMode.Write))
            {
                throw new ItemRepoException().UnauthorizedAccessException("UploadMedia");
            }

            return await UploadMedia(_placeRepo, inputStream, fullFilePath, mediaDto, addToCache);
        }

        /// <summary>
        /// The base call deletes the media remotely or queues the delete. When it reports
        /// HandledOffline, the media is also removed from the local copy, so local reads stop
        /// showing it. The returned detail is null when the place is not stored locally.
        /// </summary>
        protected override async Task<PlaceDetailDto> DeleteMedia(Guid entityId, Guid mediaId, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Place, DataAccessMode.Write))
            {
                throw new ItemRepoException().UnauthorizedAccessException("DeleteMedia");
            }

            var result = await DeleteMedia(_placeRepo, entityId, mediaId, addToCache);

            if (result.HandleMethod == OfflineBaseHandleMethod.HandledOffline)
            {
                using (var context = GetContext())
                {
                    var detail = await GetLocalDetailByAsync(context, i => i.Id == entityId);

                    var mediaResource = detail?.Media?.FirstOrDefault(x => x.Id == mediaId);
                    if (mediaResource != null)
                    {
                        // Marking the item deleted first lets RemoveDeletedListEntities take it
                        // out of the Media set before the save.
                        mediaResource.DbState = TrackingState.Deleted;
                        OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.Media, detail.Media);
                        await SaveChangesAsync(context, $"DeleteMedia error: {detail?.Id}");
                    }

                    result.ResultDto = detail;
                }
            }

            return result?.ResultDto;
        }

        /// <summary>
        /// When the base call handled the request offline, the primary-image change is mirrored on
        /// the local copy.
        /// </summary>
        protected override async Task<PlaceDetailDto> MakePrimaryImage(Guid entityId, Guid mediaId, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Place, DataAccessMode.Write))
            {
                throw new ItemRepoException().UnauthorizedAccessException("MakePrimaryImage");
            }

            var result = await MakePrimaryImage(_placeRepo, entityId, mediaId, addToCache);

            if (result.HandleMethod == OfflineBaseHandleMethod.HandledOffline)
            {
                using (var context = GetContext())
                {
                    var detail = await GetLocalDetailByAsync(context, i => i.Id == entityId);

                    // The old primary is cleared before the new one is set, so choosing the image
                    // that is already primary leaves it primary. Example: with A primary, choosing
                    // B clears A and then sets B.
                    var originalPrimary = detail?.Media?.FirstOrDefault(x => x.IsPrimaryImage);
                    if (originalPrimary != null)
                        originalPrimary.IsPrimaryImage = false;

                    var newPrimary = detail?.Media?.FirstOrDefault(x => x.Id == mediaId);
                    if (newPrimary != null)
                        newPrimary.IsPrimaryImage = true;

                    // The save runs even when no place or media was found locally, in which case
                    // there are no changes to write.
                    await SaveChangesAsync(context, $"MakePrimaryImage error: {detail?.Id}");

                    result.ResultDto = detail;
                }
            }

            return result?.ResultDto;
        }

        /// <summary>
        /// Public wrappers that queue the change when the client is offline.
        /// </summary>
        public async Task<PlaceDetailDto> DeleteMedia(Guid entityId, Guid mediaId)
        {
            return await DeleteMedia(entityId, mediaId, true);
        }

        public async Task<PlaceDetailDto> MakePrimaryImage(Guid entityId, Guid mediaId)
        {
            return await MakePrimaryImage(entityId, mediaId, true);
        }
    }
}
