/*
 * Lets person reads and writes keep working when the server can't be reached, by pairing an online
 * person repository with a local Entity Framework store. Each client operation checks a permission
 * and, when the inherited online flag is set, calls the server and copies the result into the
 * local database. On a connectivity exception it queues an online check and falls back. Reads then
 * come from the local store. Writes are saved as cached requests, and updates are also applied to
 * the local copy. HandleSyncCacheRequest later replays those requests through the same write
 * methods with addToCache set to false, so a replayed request is never cached a second time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Context;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Melvetor.Squid.Logging.Contract;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Model.Sync;
using LinqToQuerystring.NETStandard;
using Newtonsoft.Json;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Dto.Tags;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Model;
using Torrimex.Client.Model.Dto.EntityEventRecords;

namespace Torrimex.Client.Repo.Offline
{
    /// <summary>
    /// PersonSummaryDto is the shape that queries return, and PersonDetailDto is the shape kept in
    /// the local context. The overrides give the generic base class the person-specific steps:
    /// fetching, comparing versions, eager loading, removal and replaying cached requests.
    /// </summary>
    public class OfflineBackedPersonRepo : OfflineRepoBase<PersonSummaryDto, PersonDetailDto>, IOfflineBackedPersonRepo
    {
        /// <summary>
        /// Server-backed repository. Every online read and write goes through it, and so do the
        /// version lookups made while replaying cached updates.
        /// </summary>
        private IPersonRepo _personRepo;
        /// <summary>
        /// Used only on the offline path of UpdatePersonPlace, to fill the local copy's PlaceName
        /// from a place id.
        /// </summary>
        private IOfflineBackedPlaceRepo _offlinePlaceRepo;
        /// <summary>
        /// Used only on the offline path of UpdatePerson, to fill the local copy's TemplateName
        /// after TemplateId changes.
        /// </summary>
        private IOfflineBackedTemplateRepo _offlineTemplateRepo;
        /// <summary>
        /// Write methods check permission before any server call. The reads GetPersonById and
        /// QueryPersons check the Query permission only when they fall back to the local store.
        /// </summary>
        private IPermissionService _permissionService;
        /// <summary>
        /// The logging, database configuration, connectivity and transfer dependencies go to the
        /// base class. The person, place and template repositories and the permission service are
        /// kept here.
        /// </summary>
        public OfflineBackedPersonRepo(ILogService logService,
            IOfflineDbConfig dbConfig,
            IPermissionService permissionService,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IPersonRepo personRepo,
            IOfflineBackedPlaceRepo offlinePlaceRepo,
            IOfflineBackedTemplateRepo offlineTemplateRepo,
            IAuthorisedHttpTransferConfigService authorisedHttpTransfer) : base(logService, dbConfig, onlineConnectivityService, authorisedHttpTransfer)
        {
            this._personRepo = personRepo;
            this._offlinePlaceRepo = offlinePlaceRepo;
            this._offlineTemplateRepo = offlineTemplateRepo;
            this._permissionService = permissionService;
        }

        //Call overrided from lower level
        public async Task<bool> DeletePerson(Guid itemId)
        {
            // Overloads without addToCache pass true, so a call from a user that can't reach the
            // server is queued for later. HandleSyncCacheRequest calls the two-argument forms with
            // false instead.
            return await DeletePerson(itemId, true);
        }
        public async Task<PersonDetailDto> CreatePerson(AddPersonDto addDto)
        {
            return await CreatePerson(addDto, true);
        }
        public async Task<PersonDetailDto> UpdatePerson(UpdatePersonDto updateDto)
        {
            return await UpdatePerson(updateDto, true);
        }
        public async Task<PersonDetailDto> UpdatePersonTag(UpdatePersonTagDto updateDto)
        {
            return await UpdatePersonTag(updateDto, true);
        }
        public async Task<PersonDetailDto> UpdatePersonPlace(UpdatePersonPlaceDto updateDto)
        {
            return await UpdatePersonPlace(updateDto, true);
        }

        /// <summary>
        /// Same forwarding pattern as above: an event record added by a user is cached when the
        /// server is unreachable.
        /// </summary>
        public async Task<bool> AddPersonEventRecord(AddEventRecordDto addDto)
        {
            return await this.AddPersonEventRecord(addDto, true);
        }

        //Handling Sync Queue entries
        public override async Task<List<PersonDetailDto>> GetDetailedEntities(IEnumerable<Guid> ids)
        {
            // Sends all ids in one request, and ToList enumerates the sequence once. Unlike
            // GetById, there is no connectivity handling here, so any failure reaches the caller.
            var getDetailedPersons = new GetDetailedPersonsDto() { PersonIds = ids.ToList() };
            var getPersons = await _personRepo.GetDetailedPersons(getDetailedPersons);
            return getPersons;
        }
        public override async Task<PersonDetailDto> GetById(Guid id)
        {
            try
            {
                // Goes straight to the server without consulting the online flag, and never reads
                // the local store.
                var person = await _personRepo.GetPersonById(id);
                return person;
            }
            catch (Exception e)
            {
                // Handle try to create offline by default. 
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    // A connectivity failure schedules a fresh online check and then falls through
                    // to return null, so the caller sees no person rather than an exception. Any
                    // other exception is rethrown.
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }
            return null;
        }
        public override async Task<PageResult<PersonSummaryDto>> Query(IRestQuery<PersonSummaryDto> query)
        {
            try
            {
                // AsRestQuery turns the typed query into the string form that the server
                // repository takes. A connectivity failure returns null, just as in GetById.
                var repoResult = await _personRepo.QueryPersons(query.AsRestQuery());
                return repoResult;
            }
            catch (Exception e)
            {
                // Handle try to create offline by default. 
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }
            return null;
        }

        // Methods used by sync entity service
        public override bool UpdateFromSummary(ref PersonDetailDto current, PersonSummaryDto update)
        {
            // Applies the summary only to an existing row whose version differs. For example,
            // local version 3 with summary version 4 copies the summary and returns true, while 3
            // against 3 returns false. A null current always returns false.
            if (current != null && current.EntityVersionNo != update.EntityVersionNo)
            {
                current.UpdateFromSummary(update, false);
                return true;
            }
            return false;
        }
        public override PersonDetailDto NewFromSummary(PersonSummaryDto update)
        {
            var newDetail = new PersonDetailDto();
            // Builds a fresh detail from the summary, passing true where UpdateFromSummary above
            // passes false.
            newDetail.UpdateFromSummary(update, true);
            return newDetail;
        }
        public override bool AddFromDetail(TorrimexClientContext context, ref PersonDetailDto current)
        {
            // There is nothing person-specific to add, so the row is always accepted unchanged.
            return true;
        }
        public override bool UpdateFromDetail(TorrimexClientContext context,
            ref PersonDetailDto current,
            PersonDetailDto update)
        {
            // The comparison is less-or-equal, so an update with the same version is still
            // applied. Local version 5 against update 5 or 6 copies the update; against update 4
            // it returns false and leaves the row untouched.
            if (current != null && current.EntityVersionNo <= update.EntityVersionNo)
            {
                current.UpdateFromDetail(update, true);
                // After copying, each helper receives a context set together with the person's
                // matching collection. These are the same collections that IncludeDetailProperties
                // eager-loads, and extended property options are handled through their own set.
                OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.EntityExtendedProperties, current.PersonExtendedPropertyList);
                OfflineRepoBaseHelpers.RemoveDeletedEpOptions(context.EpOptions, current.PersonExtendedPropertyList);
                OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.Tags, current.PersonTagList);
                OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.Media, current.Media);
                return true;
            }
            return false;
        }
        public override async Task<List<Guid>> GetDeletedEntities(long? deletedOnOrAfter)
        {
            try
            {
                // The deletion list is only ever asked of the server. A connectivity failure
                // queues an online check and returns null instead of an empty list.
                var deleted = await _personRepo.GetDeletedPersons(deletedOnOrAfter);
                return deleted;
            }
            catch (Exception e)
            {
                // Handle try to create offline by default. 
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }
            return null;
        }

        public override IQueryable<PersonDetailDto> IncludeDetailProperties(IQueryable<PersonDetailDto> query)
        {
            // Loads extended properties with their options, tags and media, so that
            // UpdateFromDetail and the pruning helpers work on populated collections rather than
            // empty ones.
            return query.Include(x => x.PersonExtendedPropertyList)
                .ThenInclude(e => e.EpOptions)
                .Include(x => x.PersonTagList)
                .Include(x => x.Media);
        }
        public override void DeleteEntity(TorrimexClientContext context, PersonDetailDto entity)
        {
            // Remove only marks the person for deletion in the context; nothing is written until
            // the caller saves that context.
            context.Set<PersonDetailDto>().Remove(entity);
        }

        public override async Task<SyncCacheRequestResult<PersonDetailDto>> HandleSyncCacheRequest(CachedRequest<PersonDetailDto> request, object resolveDto = null)
        {
            // Success is only ever set to true further down; every path that doesn't reach that
            // point returns the result as constructed here.
            var result = new SyncCacheRequestResult<PersonDetailDto>();
            PersonSummaryDto currentVersion = null;
            PersonDetailDto detailResult = null;
            bool boolResult = false;
            QueryBuilder<PersonSummaryDto> queryBuilder = null;
            
            // RequestType is the string stored when the request was cached, mapped back to the
            // person request enumeration.
            switch (request.RequestType.ToPersonRequestType())
            {
                case PersonCacheRequestTypes.CreatePerson:
                    result.RequestType = SyncCacheRequestType.Create;
                    // A non-null resolveDto is an already-resolved DTO supplied by the caller, so
                    // the stored JSON is ignored. For the update types this also skips the server
                    // version check.
                    if (resolveDto == null)
                    {
                        var addDto = JsonConvert.DeserializeObject<AddPersonDto>(request.RequestDto);
                        // Replays with addToCache false. If the server is still unreachable,
                        // CreatePerson returns null without caching again, and the result stays
                        // unsuccessful.
                        detailResult = await CreatePerson(addDto, false);
                    }
                    else
                    {
                        detailResult = await CreatePerson((AddPersonDto)resolveDto, false);
                    }
                    break;
                case PersonCacheRequestTypes.UpdatePerson:
                    result.RequestType = SyncCacheRequestType.Update;
                    if (resolveDto == null)
                    {
                        // Looks up the server's current summary for the cached entity id, so its
                        // version can be compared with the version recorded in the request.
                        queryBuilder = QueryBuilder<PersonSummaryDto>.NewQuery(i => i.Id, request.EntityId, ComparisonOperator.Equals);
                        var queryResult = await _personRepo.QueryPersons(queryBuilder.Build());
                        currentVersion = queryResult.FirstOrDefault();
                        // If the server has no such person, nothing is sent and the result stays
                        // unsuccessful.
                        if (currentVersion != null)
                        {
                            // Resolve conflicts
                            if (currentVersion.EntityVersionNo != request.EntityVersionNo)
                            {
                                // The versions differ, for example a request recorded at version 7
                                // while the server is at 8. The full server copy is fetched and
                                // handed to conflict resolution. If resolution fails, detailResult
                                // stays null and the request is reported as unsuccessful.
                                var serverDetailVersion = await _personRepo.GetPersonById(request.EntityId.Value);
                                if (TryResolveCachedRequestConflicts(request.Id, serverDetailVersion, out var resolvedDto))
                                {
                                    detailResult = await UpdatePerson((UpdatePersonDto)resolvedDto, false);
                                }
                            }
                            else
                            {
                                // The versions match, for example 7 and 7, so the serialized DTO
                                // is replayed exactly as it was cached.
                                var updateDto = JsonConvert.DeserializeObject<UpdatePersonDto>(request.RequestDto);
                                detailResult = await UpdatePerson(updateDto, false);
                            }
                        }
                    }
                    else
                    {
                        detailResult = await UpdatePerson((UpdatePersonDto)resolveDto, false);
                    }
                    break;
                case PersonCacheRequestTypes.UpdatePersonTag:
                    result.RequestType = SyncCacheRequestType.Update;
                    if (resolveDto == null)
                    {
                        // Same version check as for UpdatePerson. EntityId was set from the tag
                        // DTO's Id when the request was cached.
                        queryBuilder = QueryBuilder<PersonSummaryDto>.NewQuery(i => i.Id, request.EntityId, ComparisonOperator.Equals);
                        var queryResult = await _personRepo.QueryPersons(queryBuilder.Build());
                        currentVersion = queryResult.FirstOrDefault();
                        if (currentVersion != null)
                        {
                            if (currentVersion.EntityVersionNo != request.EntityVersionNo)
                            {
                                var serverDetailVersion = await _personRepo.GetPersonById(request.EntityId.Value);
                                if (TryResolveCachedRequestConflicts(request.Id, serverDetailVersion, out var resolvedDto))
                                {
                                    detailResult = await UpdatePersonTag((UpdatePersonTagDto)resolvedDto, false);
                                }
                            }
                            else
                            {
                                var updateDto = JsonConvert.DeserializeObject<UpdatePersonTagDto>(request.RequestDto);
                                detailResult = await UpdatePersonTag(updateDto, false);
                            }
                        }
                    }
                    else
                    {
                        detailResult = await UpdatePersonTag((UpdatePersonTagDto)resolveDto, false);
                    }
                    break;
                case PersonCacheRequestTypes.UpdatePersonPlace:
                    result.RequestType = SyncCacheRequestType.Update;
                    if (resolveDto == null)
                    {
                        // Same version check again. Here EntityId came from the place DTO's
                        // PersonId when the request was cached.
                        queryBuilder = QueryBuilder<PersonSummaryDto>.NewQuery(i => i.Id, request.EntityId, ComparisonOperator.Equals);
                        var queryResult = await _personRepo.QueryPersons(queryBuilder.Build());
                        currentVersion = queryResult.FirstOrDefault();
                        if (currentVersion != null)
                        {
                            if (currentVersion.EntityVersionNo != request.EntityVersionNo)
                            {
                                var serverDetailVersion = await _personRepo.GetPersonById(request.EntityId.Value);
                                if (TryResolveCachedRequestConflicts(request.Id, serverDetailVersion, out var resolvedDto))
                                {
                                    detailResult = await UpdatePersonPlace((UpdatePersonPlaceDto)resolvedDto, false);
                                }
                            }
                            else
                            {
                                var updateDto = JsonConvert.DeserializeObject<UpdatePersonPlaceDto>(request.RequestDto);
                                detailResult = await UpdatePersonPlace(updateDto, false);
                            }
                        }
                    }
                    else
                    {
                        detailResult = await UpdatePersonPlace((UpdatePersonPlaceDto)resolveDto, false);
                    }
                    break;
                case PersonCacheRequestTypes.DeletePerson:
                    result.RequestType = SyncCacheRequestType.Delete;
                    if (resolveDto == null)
                    {
                        // DeletePerson caches the bare id string rather than JSON, so the id is
                        // parsed directly. There is no version check because delete requests carry
                        // no EntityId.
                        var guid = Guid.Parse(request.RequestDto);
                        boolResult = await DeletePerson(guid, false);
                    }
                    else
                    {
                        boolResult = await DeletePerson((Guid)resolveDto, false);
                    }
                    break;
                case PersonCacheRequestTypes.AddPersonEventRecord:
                    result.RequestType = SyncCacheRequestType.Create;
                    if(resolveDto == null)
                    {
                        // Event records have no entity id in their cached request, so they are
                        // replayed without any version comparison.
                        var addDto = JsonConvert.DeserializeObject<AddEventRecordDto>(request.RequestDto);
                        boolResult = await AddPersonEventRecord(addDto, false);
                    }
                    else
                    {
                        boolResult = await AddPersonEventRecord((AddEventRecordDto) resolveDto, false);
                    }
                    break;
                default:
                    // Unrecognised request types are only logged, which leaves the result
                    // unsuccessful.
                    _logService.LogMessage($"No Handler for cached request type: {request.RequestType.ToItemRequestType().GetType().FullName}: Error syncing cahed request: {JsonConvert.SerializeObject(request)}");
                    break;
            }

            // Create and update count as succeeded when a detail came back; delete and event
            // record count when the call returned true. ResultDto stays null for the
            // bool-returning cases.
            if(detailResult != null || boolResult == true)
            {
                result.Success = true;
                result.ResultDto = detailResult;
            }
            return result;
        }

        //Client Interface methods
        public async Task<PersonDetailDto> GetPersonById(Guid id)
        {
            // Tries the server first when online. A connectivity exception, or being offline from
            // the start, sends the read to the local store instead.
            PersonDetailDto result = null;
            var webException = false;
            try
            {
                if (_isOnline)
                {
                    // The internal call also writes the fetched person to the local database.
                    result = await GetPersonDetailInternal(id);
                }
            }
            catch (Exception e)
            {
                // Handle try to create offline by default. 
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }
            //get item locally
            if (!_isOnline || webException)
            {
                // The permission check applies only on the local path, before any local data is
                // read.
                if (!_permissionService.HasPermission(PermissionModule.Person, DataAccessMode.Query))
                {
                    throw new PersonRepoException().UnauthorizedAccessException("GetPersonById");
                }

                using (var context = GetContext())
                {
                    // Returns null when the person was never stored locally.
                    var properties = await GetLocalDetailByAsync(context, i => i.Id == id);
                    result = properties;
                }
            }
            return result;
        }

        public async Task<PageResult<PersonSummaryDto>> QueryPersons(string oDataQueryOptions = null)
        {
            PageResult<PersonSummaryDto> result = null;
            var webException = false;
            try
            {
                if (_isOnline)
                {
                    // The internal call mirrors the returned summaries into the local store before
                    // returning them.
                    result = await QueryPersonsInternal(oDataQueryOptions);

                }
            }
            catch (Exception e)
            {
                // Handle try to create offline by default. 
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }

            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Person, DataAccessMode.Query))
                {
                    throw new PersonRepoException().UnauthorizedAccessException("QueryPersons");
                }

                // Starts as a default TopSkip, because when oDataQueryOptions is null
                // ExtractTopSkip is never called and null is passed to LinqToQuerystring.
                var oDataDetails = new TopSkip();
                using (var context = GetContext())
                {
                    // The top and skip values pulled out by ExtractTopSkip are applied only after
                    // the filtered list is materialised. With 57 matching rows and a top of 10,
                    // count is 57 while the page holds 10 items.
                    var properties = await context.PersonDetails.LinqToQuerystring(oDataQueryOptions?.ExtractTopSkip(out oDataDetails)).ToListAsync();
                    var count = properties.Count();
                    result = new PageResult<PersonSummaryDto>(
                        properties.AsQueryable().ApplyTopSkip(oDataDetails).ToList(),
                        null, //Count should return the total entries in the area. At the moment it is only used when pagination is involved. 
                        count);
                }
            }
            return result;
        }

        public async Task<PageResult<PersonSummaryDto>> QueryPersons(IRestQuery<PersonSummaryDto> query)
        {
            // Converts the typed query to its string form and takes the same online-then-local
            // path as the string overload.
            var repoResult = await QueryPersons(query.AsRestQuery());
            return repoResult;
        }

        public async Task<IQueryResult<PersonSummaryDto>> QueryPersonsContinuation(IRestQuery<PersonSummaryDto> query)
        {
            var repoResult = await QueryPersons(query.AsRestQuery());
            // The null-conditional passes a null page through as null instead of throwing.
            return repoResult?.AsQueryResult(query);
        }

        public async Task<bool> DeletePerson(Guid id, bool addToCache = true)
        {
            // Needs the Delete permission. The local row is removed before the server is tried, so
            // it stays gone even when the server call throws a non-connectivity exception that is
            // rethrown below.
            if (!_permissionService.HasPermission(PermissionModule.Person, DataAccessMode.Delete))
            {
                throw new PersonRepoException().UnauthorizedAccessException("DeletePerson");
            }

            // Always do local delete first. 
            await DeleteLocalEntityByWithSaveAsync(i => i.Id == id);

            var networkException = false;
            try
            {
                if (_isOnline)
                {
                    // When online, the server's answer is returned directly and nothing is cached.
                    var result = await _personRepo.DeletePerson(id);
                    return result;
                }
            }
            catch (Exception e)
            {
                // Handle try to create offline by default. 
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    networkException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }
            // The cached request stores only the id string and no EntityId, which is why the
            // replay parses it and skips the version check.
            if (addToCache && (!_isOnline || networkException))
            {
                // Update in Cache
                var request = new CachedRequest<PersonDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = PersonCacheRequestTypes.DeletePerson.AsString(),
                    RequestDto = id.ToString(),
                    DtoTypeName = id.GetType().AssemblyQualifiedName
                };
                await this.CacheRequest(request);
                // True here means the delete was queued, not that the server has removed the
                // person.
                return true;
            }
            // Reached when replaying with addToCache false and the server is still unreachable.
            return false;
        }

        public async Task<PersonDetailDto> CreatePerson(AddPersonDto dto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Person, DataAccessMode.Create))
            {
                throw new PersonRepoException().UnauthorizedAccessException("CreatePerson");
            }

            var networkException = false;
            try
            {
                if (_isOnline)
                {
                    // The server creates the person, and its returned copy, not the input DTO, is
                    // what gets stored locally.
                    var result = await _personRepo.CreatePerson(dto);
                    using (var context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
            }
            catch (Exception e)
            {
                // Handle try to create offline by default. 
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    networkException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }
            // Offline, the create is only cached. Nothing is inserted locally, so the person
            // appears in the local store only after a successful replay, and both branches return
            // null.
            if (addToCache && (!_isOnline || networkException))
            {
                // Update in Cache
                var request = new CachedRequest<PersonDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = PersonCacheRequestTypes.CreatePerson.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    DtoTypeName = dto.GetType().AssemblyQualifiedName
                };
                await this.CacheRequest(request);
                return null;
            }
            return null;
        }

        public async Task<PersonDetailDto> UpdatePersonTag(UpdatePersonTagDto updateDto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Person, DataAccessMode.Edit))
            {
                throw new PersonRepoException().UnauthorizedAccessException("UpdatePersonTag");
            }

            var networkException = false;
            try
            {
                if (_isOnline)
                {
                    // The server result replaces the local copy wholesale.
                    PersonDetailDto result = await _personRepo.UpdatePersonTag(updateDto);
                    using (var context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
            }
            catch (Exception e)
            {
                // Handle try to create offline by default. 
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    networkException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }
            // EntityId is recorded so that the replay can look up the server's version of this
            // person.
            if (addToCache && (!_isOnline || networkException))
            {
                // Update in Cache
                var request = new CachedRequest<PersonDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = PersonCacheRequestTypes.UpdatePersonTag.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateDto),
                    EntityId = updateDto.Id,
                    DtoTypeName = updateDto.GetType().AssemblyQualifiedName
                };
                await this.CacheRequest(request);
                using (var context = GetContext())
                {
                    // Loads the local copy and applies the tag changes to it, so offline reads
                    // reflect the pending update.
                    PersonDetailDto properties = await GetLocalDetailByAsync(context, i => i.Id == updateDto.Id,true);
                    if(properties != null)
                    {
                        // Merges the DTO's tag list into the local list, then drops tag rows now
                        // flagged as deleted from the context.
                        properties.PersonTagList.UpdateTagList(updateDto.PersonTagList, properties);
                        OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.Tags, properties.PersonTagList);
                        // Might not need to do this. Outcomes on syncronisation  are unknown
                        properties.TagNumber = properties.PersonTagList.FirstOrDefault(t => t.DbState != TrackingState.Deleted)?.TagNumber;
                        properties.TagType = properties.PersonTagList.FirstOrDefault(t => t.DbState != TrackingState.Deleted)?.TagType;
                        properties.UpdateAuditProperties();
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, properties);
                    }
                    // Returns null when the person isn't in the local store, even though the
                    // request was cached.
                    return properties;
                }
            }
            return null;
        }
        public async Task<PersonDetailDto> UpdatePersonPlace(UpdatePersonPlaceDto updateDto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Person, DataAccessMode.Edit))
            {
                throw new PersonRepoException().UnauthorizedAccessException("UpdatePersonPlace");
            }

            var networkException = false;
            try
            {
                if (_isOnline)
                {
                    // The server result is stored locally and returned.
                    PersonDetailDto result = await _personRepo.UpdatePersonPlace(updateDto);;
                    using (var context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
            }
            catch (Exception e)
            {
                // Handle try to create offline by default. 
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    networkException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }
            // EntityId comes from PersonId here, because this DTO identifies the person by that
            // field.
            if (addToCache && (!_isOnline || networkException))
            {
                // Update in Cache
                var request = new CachedRequest<PersonDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = PersonCacheRequestTypes.UpdatePersonPlace.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateDto),
                    EntityId = updateDto.PersonId,
                    DtoTypeName = updateDto.GetType().AssemblyQualifiedName
                };
                await this.CacheRequest(request);
                using (var context = GetContext())
                {
                    PersonDetailDto properties = await GetLocalDetailByAsync(context, i => i.Id == updateDto.PersonId,true);
                    if(properties != null)
                    {
                        // A new place id is looked up through the offline place repository, and a
                        // place it can't find leaves PlaceName null. A null place id clears the
                        // name to an empty string instead.
                        properties.PlaceId = updateDto.NewPlaceId;
                        if (updateDto.NewPlaceId != null)
                        {
                            PlaceDetailDto place = await _offlinePlaceRepo.GetPlaceById(updateDto.NewPlaceId.Value);
                            properties.PlaceName = place?.Name;
                        }
                        else
                        {
                            properties.PlaceName = "";
                        }
                        properties.UpdateAuditProperties();
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, properties);
                    }
                    // Null when the person isn't stored locally; the cached request stands either
                    // way.
                    return properties;
                }
            }
            return null;
        }
        public async Task<PersonDetailDto> UpdatePerson(UpdatePersonDto updateDto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Person, DataAccessMode.Edit))
            {
                throw new PersonRepoException().UnauthorizedAccessException("UpdatePerson");
            }

            var networkException = false;
            try
            {
                if (_isOnline)
                {
                    // The server result is stored locally and returned.
                    PersonDetailDto result = await _personRepo.UpdatePerson(updateDto);
                    using (var context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
            }
            catch (Exception e)
            {
                // Handle try to create offline by default. 
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    networkException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }
            // EntityId is recorded so that the replay can compare versions before sending the
            // update.
            if (addToCache && (!_isOnline || networkException))
            {
                // Update in Cache
                var request = new CachedRequest<PersonDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = PersonCacheRequestTypes.UpdatePerson.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateDto),
                    EntityId = updateDto.Id,
                    DtoTypeName = updateDto.GetType().AssemblyQualifiedName
                };
                await this.CacheRequest(request);
                using (var context = GetContext())
                {
                    PersonDetailDto properties = await GetLocalDetailByAsync(context, i => i.Id == updateDto.Id,true);
                    if(properties != null)
                    {
                        // Copies the scalar fields. TemplateName is then looked up through the
                        // offline template repository and is null if no template is found.
                        properties.GivenName = updateDto.GivenName;
                        properties.Surname   = updateDto.Surname;
                        properties.Email     = updateDto.Email;
                        properties.TemplateId = updateDto.TemplateId;
                        TemplateDetailDto template = await _offlineTemplateRepo.GetTemplateById(properties.TemplateId);
                        properties.TemplateName = template?.Name;
                        // Merges extended property changes into the local list and removes rows
                        // flagged as deleted from the context before saving.
                        properties.PersonExtendedPropertyList.UpdateExtendedProperties(updateDto.PersonExtendedPropertyList, properties);
                        OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.EntityExtendedProperties, properties.PersonExtendedPropertyList);
                        properties.UpdateAuditProperties();
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, properties);
                    }
                    // Null when the person isn't stored locally.
                    return properties;
                }
            }
            return null;
        }

        public async Task<List<Guid>> GetDeletedPersons(long? deletedOnOrAfter)
        {
            // Needs the Query permission. The server is tried whatever the online flag says, and a
            // connectivity failure yields null because there is no local fallback.
            if (!_permissionService.HasPermission(PermissionModule.Person, DataAccessMode.Query))
            {
                throw new PersonRepoException().UnauthorizedAccessException("GetDeletedPersons");
            }

            try
            {
                var deleted = await _personRepo.GetDeletedPersons(deletedOnOrAfter);
                return deleted;
            }
            catch (Exception e)
            {
                // Handle try to create offline by default. 
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }    
            return null;
        }

        public async Task<bool> AddPersonEventRecord(AddEventRecordDto dto, bool addToCache = true)
        {
            // Needs the Edit permission. When online, the server's bool is returned and nothing is
            // stored locally.
            if (!_permissionService.HasPermission(PermissionModule.Person, DataAccessMode.Edit))
            {
                throw new PersonRepoException().UnauthorizedAccessException("AddPersonEventRecord");
            }

            var networkException = false;
            try
            {
                if (_isOnline)
                {
                    var result = await _personRepo.AddPersonEventRecord(dto);
                    return result;
                }
            }
            catch (Exception e)
            {
                // Handle try to create offline by default. 
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    networkException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw e;
                }
            }
            if (addToCache && (!_isOnline || networkException))
            {
                // Update in Cache
                var request = new CachedRequest<PersonDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = PersonCacheRequestTypes.AddPersonEventRecord.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    DtoTypeName = dto.GetType().AssemblyQualifiedName
                };
                // Only the request is cached. There is no local person state to change, so true
                // signals that the record was queued.
                await this.CacheRequest(request);
                // No local update to perform
                return true;
            }
            return false;
        }


        //Client Internal methods
        async Task<PersonDetailDto> GetPersonDetailInternal(Guid id)
        {
            // Fetches from the server and, when a person comes back, saves it locally inside
            // Task.Run, which is awaited. The method returns the server's person whichever
            // DbOperationResult the save reports.
            var person = await _personRepo.GetPersonById(id);
            if (person != null)
            {
                // Save to local DB here
                await Task.Run(async () =>
                {
                    using (var context = GetContext())
                    {
                        var resultOfOperation = await InsertOrUpdateLocalEntityWithSaveAsync(context, person);
                        switch (resultOfOperation)
                        {
                            case DbOperationResult.Success:
                                return person;
                            case DbOperationResult.NotSyncable:
                                return null;
                            default:
                                return null;
                        }
                    }
                });
            }
            return person;
        }

        async Task<PageResult<PersonSummaryDto>> QueryPersonsInternal(string oDataQueryOptions)
        {
            // Any non-null page is written to the local store in one batch, awaited inside
            // Task.Run, before the same page is returned.
            var repoResult = await _personRepo.QueryPersons(oDataQueryOptions);
            PageResult<PersonSummaryDto> result = repoResult;
            if(result != null)
            {
                // Save to local DB here
                await Task.Run(async () =>
                {
                    var count = await BatchInsertOrUpdateFromSummaryWithSaveAsync(result.Items.ToList());
                });
            }

            return result;
        }

        //Media Methods
        public async Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto)
        {
            // Public entry points pass true for addToCache, so uploads made while offline are
            // queued.
            return await this.UploadMedia(inputStream, fullFilePath, mediaDto, true);
        }
        public async Task<bool> UploadHyperlink(UploadMediaDto mediaDto)
        {
            // A hyperlink goes through the same upload path with no stream and no file path, just
            // the DTO.
            return await this.UploadMedia(null, null, mediaDto, true);
        }
        protected override async Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto, bool addToCache = true)
        {
            // Checks the Edit permission, then hands the person repository to the base upload,
            // which does the online and cached handling.
            if (!_permissionService.HasPermission(PermissionModule.Person, DataAccessMode.Edit))
            {
                throw new ItemRepoException().UnauthorizedAccessException("UploadMedia");
            }

            var result = await this.UploadMedia(_personRepo, inputStream, fullFilePath, mediaDto, addToCache);
            return result;
        }

        protected override async Task<PersonDetailDto> DeleteMedia(Guid entityId, Guid mediaId, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Person, DataAccessMode.Edit))
            {
                throw new ItemRepoException().UnauthorizedAccessException("DeleteMedia");
            }
            // The base class deals with the server or the cache. HandledOffline means the local
            // copy still has to reflect the removal.
            var result = await base.DeleteMedia(_personRepo, entityId, mediaId, addToCache);

            // Will only return null entity if offline. 
            if(result.HandleMethod == OfflineBaseHandleMethod.HandledOffline)
            {
                using (var context = GetContext())
                {
                    // Remove media item from parent and set parent as updated. 
                    PersonDetailDto detail = await GetLocalDetailByAsync(context, i => i.Id == entityId);
                    // The media item is marked Deleted first, so the pruning helper below drops it
                    // from the context's Media set.
                    var item = detail?.Media?.FirstOrDefault(x => x.Id == mediaId);
                    if (item != null)
                        item.DbState = TrackingState.Deleted;
                    if (detail?.Media != null)
                        OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.Media, detail.Media);
                    // Saves even when no local person was found. The error text then carries an
                    // empty id.
                    await SaveChangesAsync(context, $"DeleteMedia error: {detail?.Id}");
                    // The patched local detail, or null, becomes the returned result.
                    result.ResultDto = detail;
                }
            }
            return result?.ResultDto;
        }

        protected override async Task<PersonDetailDto> MakePrimaryImage(Guid entityId, Guid mediaId, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Person, DataAccessMode.Edit))
            {
                throw new ItemRepoException().UnauthorizedAccessException("MakePrimaryImage");
            }

            // When the call was handled offline, the local copy is updated below so that offline
            // reads show the new primary image.
            var result = await base.MakePrimaryImage(_personRepo, entityId, mediaId, addToCache);

            // Will only return null entity if offline. 
            if(result.HandleMethod == OfflineBaseHandleMethod.HandledOffline)
            {
                using (var context = GetContext())
                {
                    PersonDetailDto detail = await GetLocalDetailByAsync(context, i => i.Id == entityId);
                    // Find current primary image item and remove.
                    var currentPrimary = detail?.Media?.FirstOrDefault(x => x.IsPrimaryImage);
                    // Clears the old primary before setting the new one, so at most one item stays
                    // flagged. If mediaId isn't in the list, the old flag is still cleared and no
                    // item is left as primary.
                    if (currentPrimary != null)
                    {
                        currentPrimary.IsPrimaryImage = false;
                    }

                    // Find media item to primary image, Set is as primary and parent as updated. 
                    var newPrimary = detail?.Media?.FirstOrDefault(x => x.Id == mediaId);
                    if (newPrimary != null)
                        newPrimary.IsPrimaryImage = true;

                    // Saves the flag changes and returns the local detail, which is null if the
                    // person isn't stored locally.
                    await SaveChangesAsync(context, $"MakePrimaryImage error: {detail?.Id}");
                    result.ResultDto = detail;
                }
            }
            return result?.ResultDto;
        }

        // API methods
        public async Task<PersonDetailDto> DeleteMedia(Guid entityId, Guid mediaId)
        {
            // Public wrappers pass true for addToCache, so a user's media change is queued when
            // offline.
            return await this.DeleteMedia(entityId, mediaId, true);
        }
        public async Task<PersonDetailDto> MakePrimaryImage(Guid entityId, Guid mediaId)
        {
            return await this.MakePrimaryImage(entityId, mediaId, true);
        }
    }
}
