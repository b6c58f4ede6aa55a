/*
 * Provides template reads and writes that go to a remote template repository when the client is
 * online, and fall back to a local Entity Framework store when it is offline or a call fails with
 * a connectivity error. Every such connectivity failure queues an online check. Successful remote
 * reads and writes are saved into the local store. Offline create, update and delete calls record
 * a cached request holding the serialized DTO. HandleSyncCacheRequest later runs those requests
 * back through the same methods with addToCache false, so a replay that fails again is not cached
 * a second time. The overrides of the base-class hooks decide how summaries and details from the
 * server are merged into local rows, and which child collections are loaded and pruned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LinqToQuerystring.NETStandard;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Context;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model.Sync;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Client.Service;
using Torrimex.Common;
using Microsoft.EntityFrameworkCore;
using Melvetor.Squid.Contract.Enums;
using Newtonsoft.Json;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Contract.Service;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Client.Repo.Offline
{
    /// <summary>
    /// Couples the remote ITemplateRepo with the local store and the cached-request flow inherited
    /// from OfflineRepoBase, which is typed on the summary DTO and the detail DTO.
    /// </summary>
    public class OfflineBackedTemplateRepo : OfflineRepoBase<TemplateSummaryDto, TemplateDetailDto>, IOfflineBackedTemplateRepo
    {
        /// <summary>
        /// Remote repository used for every online call. It is also used directly by the sync
        /// hooks, which have no local fallback.
        /// </summary>
        private ITemplateRepo _templateRepo;
        /// <summary>
        /// Consulted before each write, and before local reads, with the module and access mode
        /// matching the operation.
        /// </summary>
        private IPermissionService _permissionService;

        public OfflineBackedTemplateRepo(
            ILogService logService,
            IOfflineDbConfig dbConfig,
            IPermissionService permissionService,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            ITemplateRepo templateRepo,
            IAuthorisedHttpTransferConfigService authorisedHttpTransfer)
            : base(logService, dbConfig, onlineConnectivityService,authorisedHttpTransfer)
        {
            _templateRepo = templateRepo;
            _permissionService = permissionService;
            // Turns on the base-class flag _syncDetailEntities in the constructor, so it holds
            // from the first call on this instance.
            _syncDetailEntities = true;
        }

        /// <summary>
        /// Interface entry point that passes addToCache true, so a direct caller's delete is cached
        /// when the server cannot be reached.
        /// </summary>
        public async Task<bool> DeleteTemplate(Guid itemId)
        {
            return await DeleteTemplate(itemId, true);
        }

        /// <summary>
        /// Interface entry point that passes addToCache true, so an offline create is stored as a
        /// cached request.
        /// </summary>
        public async Task<TemplateDetailDto> CreateTemplate(AddTemplateDto item)
        {
            return await CreateTemplate(item, true);
        }

        /// <summary>
        /// Interface entry point that passes addToCache true, so an offline update is cached and
        /// also applied to the local row.
        /// </summary>
        public async Task<TemplateDetailDto> UpdateTemplate(UpdateTemplateDto updateDto)
        {
            return await UpdateTemplate(updateDto, true);
        }

        /// <summary>
        /// Fetches full details for a batch of ids in one remote call. There is no try/catch, so
        /// connectivity errors propagate to the caller.
        /// </summary>
        public override async Task<List<TemplateDetailDto>> GetDetailedEntities(IEnumerable<Guid> ids)
        {
            var query = new GetDetailedTemplatesDto {TemplateIds = ids.ToList()};
            return await _templateRepo.GetDetailedTemplates(query);
        }

        /// <summary>
        /// Base-class hook that only reads from the server. It returns null after a connectivity
        /// failure instead of reading local data, unlike GetTemplateById. Any other exception is
        /// rethrown.
        /// </summary>
        public override async Task<TemplateDetailDto> GetById(Guid id)
        {
            try
            {
                return await _templateRepo.GetTemplateById(id);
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
        /// Remote-only query used by the base class. A connectivity failure queues an online check
        /// and yields null, so callers must handle a null page.
        /// </summary>
        public override async Task<PageResult<TemplateSummaryDto>> Query(IRestQuery<TemplateSummaryDto> query)
        {
            try
            {
                return await _templateRepo.QueryTemplates(query.AsRestQuery());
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
        /// Applies a summary only when a local row exists and its version differs in either
        /// direction. For example, local 3 and incoming 5 applies the summary and returns true,
        /// while 5 and 5 returns false. A null current also returns false.
        /// </summary>
        public override bool UpdateFromSummary(ref TemplateDetailDto current, TemplateSummaryDto update)
        {
            if (current != null && current.EntityVersionNo != update.EntityVersionNo)
            {
                current.UpdateFromSummary(update, false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a fresh detail entity from a summary, passing true where UpdateFromSummary passes
        /// false.
        /// </summary>
        public override TemplateDetailDto NewFromSummary(TemplateSummaryDto update)
        {
            var newEntity = new TemplateDetailDto();
            newEntity.UpdateFromSummary(update, true);
            return newEntity;
        }

        /// <summary>
        /// Accepts every new detail as-is, without touching the context or the entity.
        /// </summary>
        public override bool AddFromDetail(TorrimexClientContext context, ref TemplateDetailDto current)
        {
            return true;
        }

        /// <summary>
        /// Accepts a detail whose version is equal to or newer than the local one, so equal
        /// versions are re-applied. For example, local 4 and incoming 4 applies. After copying, it
        /// prunes the context's extended properties and EP options against the updated list.
        /// </summary>
        public override bool UpdateFromDetail(TorrimexClientContext context, ref TemplateDetailDto current, TemplateDetailDto update)
        {
            if (current != null && current.EntityVersionNo <= update.EntityVersionNo)
            {
                current.UpdateFromDetail(update, true);   
                context.TemplateExtendedProperties.RemoveDeletedListEntities(current.TemplateExtendedPropertyList);
                context.EpOptions.RemoveDeletedEpOptions(current.TemplateExtendedPropertyList);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sync hook that asks the server for deleted template ids. Unlike GetDeletedTemplates it
        /// makes no permission check, and it returns null on a connectivity failure.
        /// </summary>
        public override async Task<List<Guid>> GetDeletedEntities(long? deletedOnOrAfter)
        {
            try
            {
                return await _templateRepo.GetDeletedTemplates(deletedOnOrAfter);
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
        /// Eager-loads the extended property list and each property's EpOptions. Detail reads then
        /// return complete children, and the pruning in UpdateFromDetail works on loaded
        /// collections.
        /// </summary>
        public override IQueryable<TemplateDetailDto> IncludeDetailProperties(IQueryable<TemplateDetailDto> query)
        {
            return query
                .Include(x => x.TemplateExtendedPropertyList)
                .ThenInclude(e => e.EpOptions);
        }

        /// <summary>
        /// Only marks the entity for removal on the given context. No save is made here.
        /// </summary>
        public override void DeleteEntity(TorrimexClientContext context, TemplateDetailDto entity)
        {
            context.Set<TemplateDetailDto>().Remove(entity);
        }

        /// <summary>
        /// Replays one cached request against the server. When resolveDto is given, it replaces the
        /// stored JSON as the payload. The result is marked successful only when a detail comes
        /// back or a delete returns true.
        /// </summary>
        public override async Task<SyncCacheRequestResult<TemplateDetailDto>> HandleSyncCacheRequest(CachedRequest<TemplateDetailDto> request, object resolveDto = null)
        {
            var result = new SyncCacheRequestResult<TemplateDetailDto>();
            TemplateSummaryDto resultSummaryDto = null;
            TemplateDetailDto detailResult = null;
            var boolResult = false;

            QueryBuilder<TemplateSummaryDto> query = null;

            // The stored request type string is converted to a template request type before
            // dispatch.
            switch (request.RequestType.ToTemplateRequestType())
            {
                case TemplateCacheRequestTypes.CreateTemplate:
                    result.RequestType = SyncCacheRequestType.Add;

                    // A null resolveDto means replaying the original request, so the stored JSON
                    // is deserialized into the DTO type the create path serialized.
                    if (resolveDto == null)
                    {
                        // Passes addToCache false, so a create that still cannot reach the server
                        // returns null and the result stays unsuccessful.
                        detailResult = await CreateTemplate(JsonConvert.DeserializeObject<AddTemplateDto>(request.RequestDto), false);
                    }
                    else
                    {
                        detailResult = await CreateTemplate((AddTemplateDto) resolveDto, false);
                    }

                    break;
                case TemplateCacheRequestTypes.UpdateTemplate:
                    result.RequestType = SyncCacheRequestType.Update;

                    // Without a resolved DTO, it first checks the server's current version of the
                    // entity before sending the stored update.
                    if (resolveDto == null)
                    {
                        // Builds a query filtering on Id equal to the request's EntityId, which
                        // UpdateTemplate records when it caches a request.
                        query = QueryBuilder<TemplateSummaryDto>.NewQuery(t => t.Id, request.EntityId);
                        var resultOnline = await _templateRepo.QueryTemplates(query.Build());
                        resultSummaryDto = resultOnline.FirstOrDefault();

                        // When the entity is not found online, nothing is sent and the result
                        // stays unsuccessful.
                        if (resultSummaryDto != null)
                        {
                            // A version that differs from the one recorded on the request means
                            // the server copy changed. The full online entity is then fetched and
                            // passed to conflict resolution for this request's Id.
                            if (resultSummaryDto.EntityVersionNo != request.EntityVersionNo)
                            {
                                //entity version mismatch -> resolve conflicts against the online entity
                                var onlineEntity = await _templateRepo.GetTemplateById(request.EntityId.Value);
                                object resolvedDto;
                                // The update is sent only when resolution produces a DTO.
                                // Otherwise detailResult stays null and the result reports
                                // failure.
                                if (TryResolveCachedRequestConflicts(request.Id, onlineEntity, out resolvedDto))
                                {
                                    detailResult = await UpdateTemplate((UpdateTemplateDto) resolvedDto, false);
                                }
                            }
                            else
                            {
                                // Versions match, so the stored update is replayed unchanged.
                                detailResult = await UpdateTemplate(JsonConvert.DeserializeObject<UpdateTemplateDto>(request.RequestDto), false);
                            }
                        }
                    }
                    else
                    {
                        // A caller-resolved DTO skips the version check and is sent directly.
                        detailResult = await UpdateTemplate((UpdateTemplateDto) resolveDto, false);
                    }

                    break;
                case TemplateCacheRequestTypes.DeleteTemplate:
                    result.RequestType = SyncCacheRequestType.Delete;

                    if (resolveDto == null)
                    {
                        // For deletes, RequestDto holds the id as a Guid string, as written by
                        // DeleteTemplate.
                        boolResult = await DeleteTemplate(Guid.Parse(request.RequestDto), false);
                    }
                    else
                    {
                        // A resolved delete DTO must be a boxed Guid, or the cast throws.
                        boolResult = await DeleteTemplate((Guid) resolveDto, false);
                    }

                    break;
                default:
                    // Unknown request types are only logged. The result is still returned, with
                    // Success left unset.
                    _logService.LogMessage("No Handler for cached request type: " + request.RequestType.ToItemRequestType().GetType().FullName + ": " +
                                                "Error syncing cahed request: " + JsonConvert.SerializeObject(request), ErrorLevel.Error);
                    break;
            }

            // Success covers a returned detail (create or update) or a true delete result.
            // ResultDto stays null for deletes.
            if (detailResult != null || boolResult)
            {
                result.Success = true;
                result.ResultDto = detailResult;
            }

            return result;
        }

        /// <summary>
        /// Tries the server first when online. On a connectivity failure, or when offline, it reads
        /// the local copy instead. The Read permission is checked only on that local path.
        /// </summary>
        public async Task<TemplateDetailDto> GetTemplateById(Guid id)
        {
            TemplateDetailDto result = null;
            bool webException = false;
            try
            {
                if (_isOnline)
                {
                    // A successful remote read also saves the template into the local store before
                    // returning it.
                    result = await GetTemplateDetailInternal(id);
                }
            }
            catch (Exception e)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                    //no rethrow if webexcpetion as we're falling through to local offline data
                }
                else
                {
                    throw;
                }
            }

            // Reached when offline, or when the remote call failed on connectivity. Other
            // exceptions were already rethrown above.
            if (!_isOnline || webException)
            {
                //trying local offline fallback
                if (!_permissionService.HasPermission(PermissionModule.Template, DataAccessMode.Read))
                {
                    throw new TemplateRepoException().UnauthorizedAccessException("GetTemplateById");
                }

                // The context is disposed right after the single read, so the returned entity is
                // detached from it.
                using (var context = GetContext())
                {
                    // Loads the row through the base helper, which can also return null when no
                    // local copy exists.
                    result = await GetLocalDetailByAsync(context, i => i.Id == id);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the OData query on the server when online, which also merges the returned summaries
        /// locally. Otherwise it evaluates the same options against the local template table, after
        /// a Read permission check.
        /// </summary>
        public async Task<PageResult<TemplateSummaryDto>> QueryTemplates(string oDataQueryOptions = null)
        {
            PageResult<TemplateSummaryDto> result = null;
            bool webException = false;

            try
            {
                if (_isOnline)
                {
                    result = await QueryTempaltesInternal(oDataQueryOptions);
                }
            }
            catch (Exception e)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(e))
                {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                    //no rethrow if webexcpetion as we're falling through to local offline data
                }
                else
                {
                    throw;
                }
            }

            if (!_isOnline || webException)
            {
                //query local fallback
                if (!_permissionService.HasPermission(PermissionModule.Template, DataAccessMode.Read))
                {
                    throw new TemplateRepoException().UnauthorizedAccessException("QueryTemplates");
                }

                // Default paging, used when no options string is given, because the
                // null-conditional call below skips ExtractTopSkip.
                var topSkip = new TopSkip();

                using (var context = GetContext())
                {
                    // ExtractTopSkip yields the options handed to LinqToQuerystring, and through
                    // topSkip the paging values applied afterwards in memory.
                    var query = context.TemplateDetails.LinqToQuerystring(oDataQueryOptions?.ExtractTopSkip(out topSkip));

                    var resultDb = await query.ToListAsync();
                    // The count is taken before paging, so it is the total number of matches. For
                    // example, 50 matching rows with top 10 return 10 items and a count of 50.
                    var count = resultDb.Count();

                    result = new PageResult<TemplateSummaryDto>(resultDb.AsQueryable().ApplyTopSkip(topSkip).ToList(), null, count);
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the typed query to its query string and reuses the string overload, fallback
        /// included.
        /// </summary>
        public async Task<PageResult<TemplateSummaryDto>> QueryTemplates(IRestQuery<TemplateSummaryDto> query)
        {
            return await QueryTemplates(query.AsRestQuery());
        }

        /// <summary>
        /// The null-conditional keeps a null page as a null continuation result instead of
        /// throwing.
        /// </summary>
        public async Task<IQueryResult<TemplateSummaryDto>> QueryTemplatesContinuation(IRestQuery<TemplateSummaryDto> query)
        {
            return (await QueryTemplates(query.AsRestQuery()))?.AsQueryResult(query);
        }

        /// <summary>
        /// Deletes the local row first, whatever happens remotely. Online, the server's answer is
        /// returned. Offline with addToCache, a request is cached and true is returned. Offline
        /// without it, false is returned, which HandleSyncCacheRequest reports as failure.
        /// </summary>
        public async Task<bool> DeleteTemplate(Guid id, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Template, DataAccessMode.Delete))
            {
                throw new TemplateRepoException().UnauthorizedAccessException("DeleteTemplate");
            }

            //just delete from local db at the start.. 
            await DeleteLocalEntityByWithSaveAsync(i => i.Id == id);

            var webException = false;

            try
            {
                if (_isOnline)
                {
                    // The remote result is returned as-is. A false from the server still leaves
                    // the local row deleted.
                    return await _templateRepo.DeleteTemplate(id);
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

            if (addToCache && (!_isOnline || webException))
            {
                // The cached payload is just the id string, paired with the Guid type name,
                // matching how the delete replay parses it.
                var request = new CachedRequest<TemplateDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = TemplateCacheRequestTypes.DeleteTemplate.AsString(),
                    RequestDto = id.ToString(),
                    DtoTypeName = typeof(Guid).AssemblyQualifiedName
                };

                await CacheRequest(request);

                return true;
            }

            // Reached only when the server was unreachable and addToCache is false.
            return false;
        }

        /// <summary>
        /// Online, it creates the template on the server and stores the returned detail locally.
        /// Offline, it only caches the serialized DTO and returns null, because no server-assigned
        /// entity exists yet and no local row is added.
        /// </summary>
        public async Task<TemplateDetailDto> CreateTemplate(AddTemplateDto dto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Template, DataAccessMode.Create))
            {
                throw new TemplateRepoException().UnauthorizedAccessException("CreateTemplate");
            }

            var webException = false;

            try
            {
                if (_isOnline)
                {
                    var result = await _templateRepo.CreateTemplate(dto);
                    using (var context = GetContext())
                    {
                        // The local save sits inside the try, so a connectivity error raised here
                        // is also treated as offline and leads to caching.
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
                {
                    throw;
                }
            }

            if (addToCache && (!_isOnline || webException))
            {
                var request = new CachedRequest<TemplateDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = TemplateCacheRequestTypes.CreateTemplate.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    DtoTypeName = dto.GetType().AssemblyQualifiedName
                    
                };

                await CacheRequest(request);

                // Null tells the caller the create was queued rather than completed.
                return null;
            }

            return null;
        }


        /// <summary>
        /// Online, it sends the update and stores the returned detail locally. Offline with
        /// addToCache, it caches the request, then applies the name and extended properties to the
        /// local row and returns it. It returns null when no local row exists.
        /// </summary>
        public async Task<TemplateDetailDto> UpdateTemplate(UpdateTemplateDto updateDto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Template, DataAccessMode.Update))
            {
                throw new TemplateRepoException().UnauthorizedAccessException("UpdateTemplate");
            }

            var webException = false;

            try
            {
                if (_isOnline)
                {
                    var result = await _templateRepo.UpdateTemplate(updateDto);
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
                {
                    throw;
                }
            }

            if (addToCache && (!_isOnline || webException))
            {
                var request = new CachedRequest<TemplateDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = TemplateCacheRequestTypes.UpdateTemplate.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateDto),
                    EntityId = updateDto.Id,
                    DtoTypeName = updateDto.GetType().AssemblyQualifiedName
                };

                await CacheRequest(request);

                //then update local .. offline 
                using (var context = GetContext())
                {
                    var localEntity = await GetLocalDetailByAsync(context, i => i.Id == updateDto.Id, true);
                    if (localEntity != null)
                    {
                        localEntity.Name = updateDto.Name;
                        // Merges the incoming extended properties into the loaded list. It then
                        // prunes the context's extended properties against the merged list, as
                        // UpdateFromDetail does.
                        localEntity.TemplateExtendedPropertyList.UpdateTemplateExtendedProperties(updateDto.TemplateExtendedPropertyList);
                        context.TemplateExtendedProperties.RemoveDeletedListEntities(localEntity.TemplateExtendedPropertyList);
                        // Refreshes the audit fields on the row before it is saved.
                        localEntity.UpdateAuditProperties();
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, localEntity);
                    }

                    return localEntity;
                }
            }

            // Reached when the server was unreachable and addToCache is false, so a failed replay
            // yields null.
            return null;
        }

        /// <summary>
        /// Checks Read permission, then asks only the server. It returns null on a connectivity
        /// failure, because deletions cannot be derived from local data.
        /// </summary>
        public async Task<List<Guid>> GetDeletedTemplates(long? deletedOnOrAfter)
        {
            if (!_permissionService.HasPermission(PermissionModule.Template, DataAccessMode.Read))
            {
                throw new TemplateRepoException().UnauthorizedAccessException("GetDeletedTemplates");
            }

            try
            {
                return await _templateRepo.GetDeletedTemplates(deletedOnOrAfter);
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
        /// Filters on TemplateType equal to the target and goes through QueryTemplates, so it gets
        /// the same local fallback. Read permission is checked here before any call.
        /// </summary>
        public async Task<PageResult<TemplateSummaryDto>> GetTemplatesForType(TemplateFor templateTarget)
        {
            if (!_permissionService.HasPermission(PermissionModule.Template, DataAccessMode.Read))
            {
                throw new TemplateRepoException().UnauthorizedAccessException("GetTemplatesForType");
            }

            var query = QueryBuilder<TemplateSummaryDto>.NewQuery(t => t.TemplateType, templateTarget);
            return await QueryTemplates(query.Build());
        }

        #region HelperMethods

        /// <summary>
        /// Fetches from the server and, when a template comes back, awaits a local save run through
        /// Task.Run. The remote template is returned whatever the save reports.
        /// </summary>
        private async Task<TemplateDetailDto> GetTemplateDetailInternal(Guid id)
        {
            var template = await _templateRepo.GetTemplateById(id);

            if (template != null)
            {
                await Task.Run(async () =>
                {
                    using (var context = GetContext())
                    {
                        var result = await InsertOrUpdateLocalEntityWithSaveAsync(context, template);
                        switch (result)
                        {
                            case DbOperationResult.Saved:
                                return template;
                            case DbOperationResult.NoAction:
                                return null;
                            default:
                                return null;
                        }
                    }
                });
            }

            return template;
        }

        /// <summary>
        /// Returns the remote page. When it has items, it first awaits a batch merge of those
        /// summaries into the local store on a Task.Run thread.
        /// </summary>
        private async Task<PageResult<TemplateSummaryDto>> QueryTempaltesInternal(string oDataQueryOptions)
        {
            var result = await _templateRepo.QueryTemplates(oDataQueryOptions);

            if (result != null && result.Items.Count() > 0)
            {
                await Task.Run(async () =>
                {
                    var count = await BatchInsertOrUpdateFromSummaryWithSaveAsync(result.Items.ToList());
                });
            }

            return result;
        }

        /// <summary>
        /// Templates have no media, so each media override throws NotSupportedException.
        /// </summary>
        protected override Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto, bool addToCache = true)
        {
            throw new NotSupportedException();
        }

        protected override Task<TemplateDetailDto> DeleteMedia(Guid itemId, Guid mediaId, bool addToCache = true)
        {
            throw new NotSupportedException();
        }

        protected override Task<TemplateDetailDto> MakePrimaryImage(Guid itemId, Guid mediaId, bool addToCache = true)
        {
            throw new NotSupportedException();
        }

        #endregion

    }
}
