/*
 * Provides reason records by preferring the remote reason repository while the client is online
 * and falling back to a local Entity Framework Core store when it is offline or a call fails with
 * a connectivity error. Successful remote reads and writes are mirrored into the local store, so
 * later offline reads can see them. Create, update and delete calls that cannot reach the server
 * are serialized into cached requests; HandleSyncCacheRequest later replays them with addToCache
 * set to false so that a replay is not queued a second time. Each fallback path decides on the
 * base class's _isOnline flag, and each connectivity failure asks _onlineConnectivityService to
 * queue a new online check.
 */
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Reasons;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model.Sync;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using LinqToQuerystring.NETStandard;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Torrimex.Client.Repo.Offline
{
    /// <summary>
    /// Summary DTOs come from list queries and detail DTOs are what the local store keeps; the
    /// override hooks below tell the base class how to merge one kind into the other.
    /// </summary>
    public class OfflineBackedReasonRepo : OfflineRepoBase<ReasonSummaryDto, ReasonDetailDto>, IOfflineBackedReasonRepo
    {
        /// <summary>
        /// Remote source for every online call, including the calls made while replaying cached
        /// requests.
        /// </summary>
        private IReasonRepo _reasonRepo;
        /// <summary>
        /// Consulted before each write and before each local fallback read; a denied check throws
        /// before any data is touched.
        /// </summary>
        private IPermissionService _permissionService;


        public OfflineBackedReasonRepo(ILogService logService, IOfflineDbConfig dbConfig, IPermissionService permissionService, 
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IReasonRepo reasonRepo, IAuthorisedHttpTransferConfigService authorisedHttpTransfer)
                : base(logService, dbConfig, onlineConnectivityService, authorisedHttpTransfer)
        {
            _reasonRepo = reasonRepo;
            _permissionService = permissionService;

            // Assigned after the base constructor has run, so this value replaces whatever the
            // base set.
            _syncDetailEntities = false;
        }


        #region IReasonRepo Members

        /// <summary>
        /// The explicit true matters here: a one-argument call would bind back to this overload
        /// rather than to the optional-parameter one, and would recurse.
        /// </summary>
        public async Task<bool> DeleteReason(Guid itemId)
        {
            return await DeleteReason(itemId, true);
        }

        public async Task<ReasonDetailDto> CreateReason(AddReasonDto item)
        {
            return await CreateReason(item, true);
        }

        public async Task<ReasonDetailDto> UpdateReason(UpdateReasonDto updateDto)
        {
            return await UpdateReason(updateDto, true);
        }

        /// <summary>
        /// Goes to the remote repository only and has no local fallback, so offline callers get
        /// null rather than a list.
        /// </summary>
        public async Task<List<Guid>> GetDeletedReasons(long? deletedOnOrAfter)
        {
            if (!_permissionService.HasPermission(PermissionModule.Reason, DataAccessMode.Read))
                throw new ItemRepoException().UnauthorizedAccessException("GetDeletedReasons");

            try
            {
                return await _reasonRepo.GetDeletedReasons(deletedOnOrAfter);
            }
            catch (Exception e)
            {
                // A connectivity failure becomes a null result and a queued online check; any
                // other exception is rethrown unchanged.
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }
                throw;
            }
        }

        #endregion


        #region IOfflineRepoBase members

        /// <summary>
        /// Fetches one reason per id in sequence, keeping the order of ids; a null from the remote
        /// is added as a null entry, and exceptions are not caught here, so one failure aborts the
        /// whole batch.
        /// </summary>
        public override async Task<List<ReasonDetailDto>> GetDetailedEntities(IEnumerable<Guid> ids)
        {
            var reasons = new List<ReasonDetailDto>();
            foreach (var i in ids)
            {
                var r = await _reasonRepo.GetReasonById(i);
                reasons.Add(r);
            }
            return reasons;
        }

        /// <summary>
        /// Remote only, with no permission check and no local lookup; a connectivity failure yields
        /// null.
        /// </summary>
        public override async Task<ReasonDetailDto> GetById(Guid id)
        {
            try
            {
                var res = await _reasonRepo.GetReasonById(id);
                return res;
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
        /// Turns the typed query into its query-string form before sending it to the remote
        /// repository.
        /// </summary>
        public override async Task<PageResult<ReasonSummaryDto>> Query(IRestQuery<ReasonSummaryDto> query)
        {
            try
            {
                var res = await _reasonRepo.QueryReasons(query.AsRestQuery());
                return res;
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
        /// Applies the summary when the version numbers differ in either direction: current 3 with
        /// update 4 returns true, and so does current 5 with update 4; equal versions return false
        /// and leave current untouched.
        /// </summary>
        public override bool UpdateFromSummary(ref ReasonDetailDto current, ReasonSummaryDto update)
        {
            if (current != null && current.EntityVersionNo != update.EntityVersionNo)
            {
                current.UpdateFromSummary(update);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a new detail entity whose fields come only from the summary.
        /// </summary>
        public override ReasonDetailDto NewFromSummary(ReasonSummaryDto update)
        {
            var res = new ReasonDetailDto();
            res.UpdateFromSummary(update, true);
            return res;
        }

        /// <summary>
        /// Accepts every entity as it is, with no extra related data to attach.
        /// </summary>
        public override bool AddFromDetail(TorrimexClientContext context, ref ReasonDetailDto current)
        { // nothing to do extra to add for now
            return true;
        }

        /// <summary>
        /// Unlike UpdateFromSummary, this also applies when the versions are equal and refuses an
        /// older update: current 5 with update 5 returns true, and current 6 with update 5 returns
        /// false.
        /// </summary>
        public override bool UpdateFromDetail(TorrimexClientContext context, ref ReasonDetailDto current, ReasonDetailDto update)
        {
            if (current != null && current.EntityVersionNo <= update.EntityVersionNo)
            { // add in any properties that are not available in the summary dto
                current.UpdateFromDetail(update);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a new empty list whatever deletedOnOrAfter is.
        /// </summary>
        public override async Task<List<Guid>> GetDeletedEntities(long? deletedOnOrAfter)
        {
            try
            {
                var res = new List<Guid>();
                return res;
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
        /// Returns the query unchanged, so no related data is loaded with a reason.
        /// </summary>
        public override IQueryable<ReasonDetailDto> IncludeDetailProperties(IQueryable<ReasonDetailDto> query)
        {
            return query;
        }

        /// <summary>
        /// Only marks the entity as deleted in the context; the row is removed once the caller
        /// saves the context.
        /// </summary>
        public override void DeleteEntity(TorrimexClientContext context, ReasonDetailDto entity)
        {
            context.Set<ReasonDetailDto>().Remove(entity);
        }


        /// <summary>
        /// Replays one queued request against the remote repository. When resolveDto is supplied it
        /// replaces the JSON stored in the request, so an already-resolved payload can be sent
        /// directly. Each call inside passes addToCache false, so a failed replay is not queued
        /// again.
        /// </summary>
        public override async Task<SyncCacheRequestResult<ReasonDetailDto>> HandleSyncCacheRequest(CachedRequest<ReasonDetailDto> request, object resolveDto = null)
        {
            var result = new SyncCacheRequestResult<ReasonDetailDto>();

            ReasonSummaryDto resolved = null;

            ReasonDetailDto detailResult = null;
            bool boolResult = false;

            switch (request.RequestType.ToReasonRequestType())
            {
                case ReasonCacheRequestTypes.CreateReason:
                    {
                        // Without a resolved payload, the create replay deserializes the
                        // AddReasonDto that CreateReason stored as JSON.
                        result.RequestType = SyncCacheRequestType.Create;
                        if (resolveDto == null)
                            detailResult = await CreateReason(JsonConvert.DeserializeObject<AddReasonDto>(request.RequestDto), false);
                        else
                            detailResult = await CreateReason((AddReasonDto) resolveDto, false);

                        break;
                    }
                case ReasonCacheRequestTypes.UpdateReason:
                    {
                        result.RequestType = SyncCacheRequestType.Update;
                        if (resolveDto == null)
                        {
                            // Looks the reason up by id through a remote query to read its current
                            // version number.
                            var qry = QueryBuilder<ReasonSummaryDto>.NewQuery(i => i.Id, request.EntityId, ComparisonOperator.Equal);

                            var remote = await _reasonRepo.QueryReasons(qry.Build());
                            // When no remote reason matches the id, nothing is sent and the result
                            // stays unsuccessful.
                            resolved = remote.FirstOrDefault();
                            if (resolved != null)
                            {
                                // if remote user version is more recent the just use that, otherwsie overwrite latest user version
                                if (resolved.EntityVersionNo != request.EntityVersionNo) // it has been modified remotely
                                {
                                    // Gets the full remote record so the conflict resolver can
                                    // compare it with the cached change; the update is sent only
                                    // when the resolver returns true, and its out value is cast to
                                    // UpdateReasonDto, so it must be of that type.
                                    var latestRemote = await _reasonRepo.GetReasonById(request.EntityId.Value);                                    
                                    if (TryResolveCachedRequestConflicts(request.Id, latestRemote, out var ures))
                                    {
                                        detailResult = await UpdateReason((UpdateReasonDto) ures, false);
                                    }
                                }
                                else
                                { // just use latest local version on top of existing remote version
                                    // For example, cached version 7 against remote version 7:
                                    // nothing changed remotely, so the stored update is sent as it
                                    // is.
                                    detailResult = await UpdateReason(JsonConvert.DeserializeObject<UpdateReasonDto>(request.RequestDto), false);
                                }
                            }
                        }
                        else
                        {
                            detailResult = await UpdateReason((UpdateReasonDto)resolveDto, false);
                        }
                        break;
                    }
                case ReasonCacheRequestTypes.DeleteReason:
                    {
                        // RequestDto holds the id string that DeleteReason wrote; Guid.Parse
                        // throws if it is not a valid Guid.
                        result.RequestType = SyncCacheRequestType.Delete;
                        if (resolveDto == null)
                            boolResult = await DeleteReason(Guid.Parse(request.RequestDto), false);
                        else
                            boolResult = await DeleteReason((Guid)resolveDto, false);
                        break;
                    }
                default:
                    {
                        // An unrecognised request type is logged together with the serialized
                        // request, and the result stays unsuccessful.
                        _logService.LogMessage($"No Handler for cached request type: {request.RequestType.ToItemRequestType().GetType().FullName}: Error syncing cahed request: {JsonConvert.SerializeObject(request)}");
                        break;
                    }
            }

            // A delete that returns true succeeds with a null ResultDto; a create or update
            // succeeds only when it returns a detail DTO.
            if (detailResult != null || boolResult)
            {
                result.Success = true;
                result.ResultDto = detailResult;
            }

            return result;
        }

        #endregion


        #region IBase and IWebBase members

        /// <summary>
        /// While online, the remote result is returned even if it is null, and no local lookup is
        /// made. The local store is read only when offline or after a connectivity failure, and
        /// only that path checks read permission.
        /// </summary>
        public async Task<ReasonDetailDto> GetReasonById(Guid id)
        {
            ReasonDetailDto result = null;
            bool webException = false;
            try
            {
                if (_isOnline)
                {
                    result = await GetReasonDetailInternal(id);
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
                    throw;
            }

            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Reason, DataAccessMode.Read))
                    throw new ReasonRepoException().UnauthorizedAccessException("GetReasonById");

                using (var context = GetContext())
                {
                    result = await GetLocalDetailByAsync(context, i => i.Id == id, false);
                }
            }

            return result;
        }

        /// <summary>
        /// The offline path runs the OData filter against the local reasons, but first strips $top
        /// and $skip so that the count covers every match. For example, 25 matches with $skip=10
        /// and $top=10 give items 11 to 20 and a count of 25.
        /// </summary>
        public async Task<PageResult<ReasonSummaryDto>> QueryReasons(string oDataQueryOptions = null)
        {
            PageResult<ReasonSummaryDto> result = null;
            bool webException = false;
            try
            {
                if (_isOnline)
                {
                    result = await QueryReasonsInternal(oDataQueryOptions);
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
                    throw;
            }

            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Reason, DataAccessMode.Read))
                    throw new ReasonRepoException().UnauthorizedAccessException("QueryReasons");

                // When oDataQueryOptions is null, ExtractTopSkip is never called, so this default
                // TopSkip and a null filter string are used.
                var topSkip = new LinqToQuerystring.NETStandard.TopSkip();

                using (var context = GetContext())
                {
                    var source = context.ReasonDetails;
                    string odataQueryOptions = oDataQueryOptions?.ExtractTopSkip(out topSkip);

                    // Every filtered row is loaded into memory; paging is then applied to the
                    // in-memory list.
                    var lst = await source.LinqToQuerystring(odataQueryOptions).ToListAsync();
                    var cnt = lst.Count();
                    result = new PageResult<ReasonSummaryDto>(lst.AsQueryable().ApplyTopSkip(topSkip).ToList(), null, cnt);
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the typed query into its query string and reuses the string overload, including
        /// its offline fallback.
        /// </summary>
        public async Task<PageResult<ReasonSummaryDto>> QueryReasons(IRestQuery<ReasonSummaryDto> query)
        {
            var res = await QueryReasons(query.AsRestQuery());
            return res;
        }

        public async Task<IQueryResult<ReasonSummaryDto>> QueryReasonsContinuation(IRestQuery<ReasonSummaryDto> query)
        {
            var res = await QueryReasons(query.AsRestQuery());
            // Yields null whenever the page result is null, instead of converting it.
            return res?.AsQueryResult(query);
        }

        /// <summary>
        /// The local copy is deleted first, whatever the connectivity, so it is gone even if the
        /// remote delete later throws. Returns the remote result when online, true when the delete
        /// is queued, and false when nothing was sent and nothing was queued.
        /// </summary>
        public async Task<bool> DeleteReason(Guid id, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Reason, DataAccessMode.Delete))
                throw new ReasonRepoException().UnauthorizedAccessException("DeleteReason");

            await DeleteLocalEntityByWithSaveAsync(i => i.Id == id);

            bool webException = false;
            try
            {
                if (_isOnline)
                {
                    var result = await _reasonRepo.DeleteReason(id);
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
                    throw;
            }

            // Stores only the id as a string, with Guid as the type name; the replay parses it
            // back with Guid.Parse.
            if (addToCache && (!_isOnline || webException))
            {
                var cachedRequest = new CachedRequest<ReasonDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ReasonCacheRequestTypes.DeleteReason.AsString(),
                    RequestDto = id.ToString(),
                    DtoTypeName = typeof(Guid).AssemblyQualifiedName
                };

                await CacheRequest(cachedRequest);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Online, the created reason is returned and also saved locally. Offline, or after a
        /// connectivity failure, the request is queued and null is returned, the same value as when
        /// addToCache is false.
        /// </summary>
        public async Task<ReasonDetailDto> CreateReason(AddReasonDto dto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Reason, DataAccessMode.Create))
                throw new ReasonRepoException().UnauthorizedAccessException("CreateReason");

           bool webException = false;
            try
            {
                if (_isOnline)
                {
                    // The local copy is written only after the remote create succeeds, so it holds
                    // the server's returned values.
                    var result = await _reasonRepo.CreateReason(dto);

                    using (var context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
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
                    throw;
            }

            if (addToCache && (!_isOnline || webException))
            {
                var cachedRequest = new CachedRequest<ReasonDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ReasonCacheRequestTypes.CreateReason.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    DtoTypeName = dto.GetType().AssemblyQualifiedName

                    
                };

                await CacheRequest(cachedRequest);
                
                return null;
            }

            return null;
        }

        /// <summary>
        /// When the update is queued, it is also applied to the local copy, so offline reads show
        /// the pending ReasonCode and Description. The method returns that local copy, or null when
        /// the reason is not stored locally.
        /// </summary>
        public async Task<ReasonDetailDto> UpdateReason(UpdateReasonDto updateDto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Reason, DataAccessMode.Update))
                throw new ReasonRepoException().UnauthorizedAccessException("UpdateReason");

            bool webException = false;
            try
            {
                if (_isOnline)
                {
                    var result = await _reasonRepo.UpdateReason(updateDto);

                    using (var context = GetContext())
                    {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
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
                    throw;
            }

            if (addToCache && (!_isOnline || webException))
            {
                // EntityId is what the replay uses to look up the remote version and then fetch
                // the full remote record.
                var cachedRequest = new CachedRequest<ReasonDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ReasonCacheRequestTypes.UpdateReason.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateDto),
                    EntityId = updateDto.Id,
                    DtoTypeName = updateDto.GetType().AssemblyQualifiedName
                };

                await CacheRequest(cachedRequest);

                using (var context = GetContext())
                {
                    var result = await GetLocalDetailByAsync(context, i => i.Id == updateDto.Id, true);
                    if (result != null)
                    {
                        result.ReasonCode = updateDto.ReasonCode;
                        result.Description = updateDto.Description;
                        result.UpdateAuditProperties();

                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Online, the remote list is saved to the local store in one batch before it is returned.
        /// Offline, or after a connectivity failure, local reasons are filtered by scope instead.
        /// </summary>
        public async Task<List<ReasonSummaryDto>> GetReasonsFor(ReasonScope scope)
        {
            List<ReasonSummaryDto> result = null;
            bool webException = false;
            try
            {
                if (_isOnline)
                {
                    result = await _reasonRepo.GetReasonsFor(scope);
                    if (result?.Count() > 0)
                    {
                        // Task.Run moves the save onto a thread-pool thread, but the method still
                        // awaits it, so a failed save reaches the catch below.
                        var t = Task.Run(async () =>
                        {
                           await BatchInsertOrUpdateFromSummaryWithSaveAsync(result);
                        });
                        await t;
                    }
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
                    throw;
            }

            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Reason, DataAccessMode.Read))
                    throw new ReasonRepoException().UnauthorizedAccessException("GetReasonsFor");

                using (var context = GetContext())
                {
                    var lst = await context.ReasonDetails.Where(x => x.Scope == scope).ToListAsync();
                    // Enumerable.Cast throws InvalidCastException unless each ReasonDetailDto is
                    // also a ReasonSummaryDto.
                    result = lst.Cast<ReasonSummaryDto>().ToList();
                }
            }

            return result;
        }
        #endregion

        #region Private Helpers

        /// <summary>
        /// Saves the remote reason locally on a thread-pool thread and waits for it to finish. The
        /// lambda's return value is discarded, so the remote dto is returned whatever the save
        /// reports, including Unchanged.
        /// </summary>
        private async Task<ReasonDetailDto> GetReasonDetailInternal(Guid id)
        {
            var dto = await _reasonRepo.GetReasonById(id);

            if (dto != null)
            {
                var t = Task.Run(async () =>
                {
                    using (var context = GetContext())
                    {
                        
                        var opres = await InsertOrUpdateLocalEntityWithSaveAsync(context, dto);
                        switch (opres)
                        {
                            case DbOperationResult.Success:
                                {
                                    return dto;
                                }
                            case DbOperationResult.Unchanged:
                                return null;
                            default:
                                return null;
                        }
                    }
                });

                await t;
            }

            return dto;
        }
        
        /// <summary>
        /// Mirrors the returned page items into the local store and then returns the remote result
        /// unchanged; a null result or an empty page skips the save.
        /// </summary>
        private async Task<PageResult<ReasonSummaryDto>> QueryReasonsInternal(string oDataQueryOptions)
        {
            var res = await _reasonRepo.QueryReasons(oDataQueryOptions);

            if (res != null && res.Items.Count() > 0)
            {
                var t = Task.Run(async () =>
                {
                    var resLst = res.Items.ToList();
                    await BatchInsertOrUpdateFromSummaryWithSaveAsync(resLst);
                });
                await t;
            }

            return res;
        }

        #endregion

        #region NotImplemented members
        /// <summary>
        /// The media operations required by the base class are not supported for reasons, and each
        /// of them throws NotImplementedException.
        /// </summary>
        protected override Task<bool> UploadMedia(System.IO.Stream inputStream, string fullFilePath, UploadMediaDto mediaDto, bool addToCache = true)
        {
            throw new NotImplementedException();
        }

        protected override Task<ReasonDetailDto> DeleteMedia(Guid itemId, Guid mediaId, bool addToCache = true)
        {
            throw new NotImplementedException();
        }

        protected override Task<ReasonDetailDto> MakePrimaryImage(Guid itemId, Guid mediaId, bool addToCache = true)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

}
