/*
 * Serves SKU reads and writes from a remote SKU repository while the inherited online flag is set,
 * and keeps a local Entity Framework Core copy of what the server returns. When offline, or when a
 * call fails with a connectivity error, reads fall back to the local database and writes are
 * serialised into cached requests that are replayed later. Connectivity failures also queue an
 * online check, and any other exception is rethrown. The overrides of the base class's abstract
 * members supply remote fetching, summary and detail merging, and include paths.
 * HandleSyncCacheRequest replays cached requests with addToCache false, so a replay that fails is
 * never queued a second time.
 */
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Context;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Skus;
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
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Torrimex.Client.Repo.Offline
{
    /// <summary>
    /// The first type argument is the lightweight list shape and the second is the full record
    /// stored locally with its child collections.
    /// </summary>
    public class OfflineBackedSkuRepo : OfflineRepoBase<SkuSummaryDto, SkuDetailDto>, IOfflineBackedSkuRepo
    {
        private ISkuRepo _skuRepo;
        private IOfflineBackedTemplateRepo _offlineTemplateRepo;
        private IPermissionService _permissionService;

        public OfflineBackedSkuRepo(
            ILogService logService,
            IOfflineDbConfig dbConfig,
            IPermissionService permissionService,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            ISkuRepo skuRepo,
            IOfflineBackedTemplateRepo offlineTemplateRepo,
            IAuthorisedHttpTransferConfigService authorisedHttpTransfer)
            : base(logService, dbConfig, onlineConnectivityService, authorisedHttpTransfer)

        {
            _skuRepo = skuRepo;
            _offlineTemplateRepo = offlineTemplateRepo;
            _permissionService = permissionService;
            _syncDetailEntities = true;
        }

        /// <summary>
        /// Public entry points pass addToCache true, so a call made offline is queued; the replay
        /// path in HandleSyncCacheRequest calls the two-argument overloads with false instead.
        /// </summary>
        public async Task<bool> DeleteSku(Guid itemId) => await DeleteSku(itemId, true);

        public async Task<SkuDetailDto> CreateSku(AddSkuDto addDto) => await CreateSku(addDto, true);

        public async Task<SkuDetailDto> UpdateSku(UpdateSkuDto updateDto) => await UpdateSku(updateDto, true);

        #region Base Abstract Overrides

        /// <summary>
        /// Remote only: the ids are materialised into the request DTO, and any failure, including a
        /// connectivity one, propagates to the caller.
        /// </summary>
        public override async Task<List<SkuDetailDto>> GetDetailedEntities(IEnumerable<Guid> ids)
        {
            var dto= new GetDetailedSkusDto() { SkuIds = ids.ToList() };
            return await _skuRepo.GetDetailedSkus(dto);
        }

        /// <summary>
        /// Remote only, with no local fallback; after a connectivity failure it queues an online
        /// check and returns null, so a null can mean the server was unreachable.
        /// </summary>
        public override async Task<SkuDetailDto> GetById(Guid id)
        {
            try
            {
                return await _skuRepo.GetSku(id);
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }

                // Failures that are not connectivity errors reach the caller unchanged in type.
                throw ex;
            }
        }

        /// <summary>
        /// Same pattern as GetById: the typed query is turned into its REST string and sent to the
        /// server, and a connectivity failure yields null rather than local results.
        /// </summary>
        public override async Task<PageResult<SkuSummaryDto>> Query(IRestQuery<SkuSummaryDto> query)
        {
            try
            {
                return await _skuRepo.QuerySkus(query.AsRestQuery());
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }

                throw ex;
            }
        }

        /// <summary>
        /// Merges only when a local copy exists and the version numbers differ; e.g. local 4 with
        /// summary 5 merges and returns true, while 5 with 5 leaves the record untouched and
        /// returns false. The test is != rather than &lt;, so a summary with a lower version also
        /// overwrites.
        /// </summary>
        public override bool UpdateFromSummary(ref SkuDetailDto current, SkuSummaryDto update)
        {
            if (current != null && current.EntityVersionNo != update.EntityVersionNo)
            {
                current.UpdateFromSummary(update);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a fresh detail record whose fields come only from the summary; child collections
        /// are not filled from it.
        /// </summary>
        public override SkuDetailDto NewFromSummary(SkuSummaryDto update)
        {
            var current = new SkuDetailDto();
            current.UpdateFromSummary(update, true);
            return current;
        }

        /// <summary>
        /// No extra work is done when a detail record is added, and the method always reports
        /// success.
        /// </summary>
        public override bool AddFromDetail(TorrimexClientContext context, ref SkuDetailDto current)
        {
            //No custom action found for AddEntity
            return true;
        }

        /// <summary>
        /// Unlike UpdateFromSummary this accepts equal versions (&lt;=), so a detail with the same
        /// version is reapplied; an older one is rejected with false.
        /// </summary>
        public override bool UpdateFromDetail(TorrimexClientContext context, ref SkuDetailDto current, SkuDetailDto update)
        {
            if (current != null && current.EntityVersionNo <= update.EntityVersionNo)
            {
                current.UpdateFromDetail(update, true);

                // After the merge, list entries marked as deleted are removed through the context
                // sets, which covers extended properties, their option rows and media.
                OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.SkuExtendedProperties, current.SkuExtendedPropertyList);
                OfflineRepoBaseHelpers.RemoveDeletedEpOptions(context.EpOptions, current.SkuExtendedPropertyList);
                OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.Media, current.Media);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Remote only and without a permission check, unlike the public GetDeletedSkus below; null
        /// after a connectivity failure.
        /// </summary>
        public override async Task<List<Guid>> GetDeletedEntities(long? deletedOnOrAfter)
        {
            try
            {
                return await _skuRepo.GetDeletedSkus(deletedOnOrAfter);
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }

                throw ex;
            }
        }

        /// <summary>
        /// Eager-loads the same three child collections that UpdateFromDetail prunes, so local
        /// detail reads carry extended properties with their options, and media.
        /// </summary>
        public override IQueryable<SkuDetailDto> IncludeDetailProperties(IQueryable<SkuDetailDto> query)
        {
            return query.Include(x => x.SkuExtendedPropertyList).ThenInclude(e => e.EpOptions)
                        .Include(x => x.Media);
        }

        /// <summary>
        /// Only marks the entity for removal in the context; nothing is saved here.
        /// </summary>
        public override void DeleteEntity(TorrimexClientContext context, SkuDetailDto entity) => context.Set<SkuDetailDto>().Remove(entity);


        /// <summary>
        /// Handle Sync Cached Requests
        /// </summary>
        /// <param name="request"></param>
        /// <param name="resolveDto"></param>
        /// <returns></returns>
        public override async Task<SyncCacheRequestResult<SkuDetailDto>> HandleSyncCacheRequest(CachedRequest<SkuDetailDto> request, object resolveDto = null)
        {
            //Set up return variables
            var result = new SyncCacheRequestResult<SkuDetailDto>();
            // At most one of these is set, depending on the branch, and together they decide
            // Success at the end.
            SkuSummaryDto summaryResult = null;
            SkuDetailDto detailResult = null;
            bool boolResult = false;
            //Parameters and building queries
            QueryBuilder<SkuSummaryDto> queryBuilder = null;

            //Which request type identified, attempt to perform the command on the repo
            switch (request.RequestType.ToSkuRequestType())
            {
                // An unknown request type is logged with the serialised request and falls through
                // with Success left false.
                default:
                    _logService.LogMessage($"No Handler for cached request type: {request.RequestType.ToItemRequestType().GetType().FullName}: Error syncing cahed request: {JsonConvert.SerializeObject(request)}");
                    break;

                // A non-null resolveDto is a replacement DTO supplied for the replay; otherwise
                // the stored JSON is deserialised. An offline create returns null, so Success
                // stays false.
                case SkuCacheRequestTypes.CreateSku:
                    result.RequestType = SyncCacheRequestType.Create;
                    if (resolveDto == null)                    
                        detailResult = (await CreateSku(
                            JsonConvert.DeserializeObject<AddSkuDto>(request.RequestDto), false));
                    else
                        detailResult = (await CreateSku((AddSkuDto)resolveDto, false));

                    break;

                // Before replaying an update, the server's current summary is fetched and its
                // version compared with the one recorded on the request. E.g. request version 3
                // against server version 4 loads the full server SKU and hands it to
                // TryResolveCachedRequestConflicts. Only a resolved DTO is sent, and the original
                // JSON is used only when the versions match.
                case SkuCacheRequestTypes.Updatesku:
                    result.RequestType = SyncCacheRequestType.Update;
                    if (resolveDto == null)
                    {
                        queryBuilder = QueryBuilder<SkuSummaryDto>.NewQuery(i => i.Id, request.EntityId, ComparisonOperator.Equals);
                        var queryResult = await _skuRepo.QuerySkus(queryBuilder.Build());
                        summaryResult = queryResult.FirstOrDefault();

                        // If the server has no SKU with this id, nothing is sent and the result
                        // stays unsuccessful.
                        if (summaryResult != null)
                        {
                            if (summaryResult.EntityVersionNo != request.EntityVersionNo)
                            {
                                var result2 = await _skuRepo.GetSku(request.EntityId.Value);

                                if (TryResolveCachedRequestConflicts(request.Id, result2, out object resolvedDto))
                                    detailResult = (await UpdateSku((UpdateSkuDto)resolvedDto, false));
                            }
                            else
                                detailResult = (await UpdateSku(
                                    JsonConvert.DeserializeObject<UpdateSkuDto>(request.RequestDto), false));
                        }
                    }
                    else
                        detailResult = (await UpdateSku((UpdateSkuDto)resolveDto, false));

                    break;

                // RequestDto holds the id as a plain Guid string, which is the form DeleteSku
                // writes when it queues.
                case SkuCacheRequestTypes.DeleteSku:
                    result.RequestType = SyncCacheRequestType.Delete;
                    if (resolveDto == null)
                        boolResult = (await DeleteSku(Guid.Parse(request.RequestDto), false));
                    else
                        boolResult = (await DeleteSku((Guid)resolveDto, false));

                    break;
            }

            // A delete reports success with a null ResultDto, while create and update return the
            // server's record.
            if (detailResult != null || boolResult)
            {
                result.Success = true;
                result.ResultDto = detailResult;
            }

            return result;
        }

        #endregion

        #region Queries

        /// <summary>
        /// Get SKU-specific information
        /// </summary>
        /// <param name="id">SKU ID</param>
        /// <returns></returns>
        public async Task<SkuDetailDto> GetSku(Guid id)
        {
            // The local database is read only when offline or after a connectivity failure. A null
            // from a reachable server is returned as is, without consulting the local copy.
            SkuDetailDto result = null;
            bool webException = false;

            try
            {
                if (_isOnline)
                {
                    result = await GetSkuDetailInternal(id);
                }
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                    throw ex;
            }

            if (!_isOnline || webException)
            {
                // Read permission is checked only on the local path; online reads rely on the
                // server.
                if (!_permissionService.HasPermission(PermissionModule.Sku, DataAccessMode.Read))
                    throw new SkuRepoException().UnauthorizedAccessException("GetSkuById");

                using (var context = GetContext())
                {
                    result = await GetLocalDetailByAsync(context, i => i.Id == id);
                }
            }

            return result;
        }

        /// <summary>
        /// Query for SKU records using ODATA parameter string
        /// </summary>
        /// <param name="oDataQueryOptions">SKU ODATA parameter string</param>
        /// <returns></returns>
        public async Task<PageResult<SkuSummaryDto>> QuerySkus(string oDataQueryOptions = null)
        {
            PageResult<SkuSummaryDto> result = null;
            bool webException = false;

            try
            {
                if (_isOnline)
                {
                    result = await QuerySkusInternal(oDataQueryOptions);
                }
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                    throw ex;
            }

            if (!_isOnline || webException)
            {
                if (!_permissionService.HasPermission(PermissionModule.Sku, DataAccessMode.Read))
                    throw new SkuRepoException().UnauthorizedAccessException("QuerySkus");

                // ExtractTopSkip splits $top and $skip out of the options so that filtering and
                // ordering run in full and the total is counted before paging. E.g. 250 matches
                // with $top=50&$skip=100 give a count of 250 and items 101 to 150. The whole
                // filtered set is loaded into memory before the paging step.
                var topSkip = new LinqToQuerystring.NETStandard.TopSkip();

                using (var context = GetContext())
                {
                    var uncountedQuery = await context.SkuDetails.LinqToQuerystring(oDataQueryOptions?.ExtractTopSkip(out topSkip), false).ToListAsync();
                    var count = uncountedQuery.Count();
                    // Detail rows are passed where summaries are expected, which the compiler
                    // allows only because the detail type is a summary.
                    result = new PageResult<SkuSummaryDto>(uncountedQuery.AsQueryable().ApplyTopSkip(topSkip).ToList().AsEnumerable(), null, count);
                }
            }

            return result;
        }

        public async Task<PageResult<SkuSummaryDto>> QuerySkus(IRestQuery<SkuSummaryDto> query) => await QuerySkus(query.AsRestQuery());

        /// <summary>
        /// The ?. lets a null page pass through as a null continuation result.
        /// </summary>
        public async Task<IQueryResult<SkuSummaryDto>> QuerySkusContinuation(IRestQuery<SkuSummaryDto> query) => (await QuerySkus(query.AsRestQuery()))?.AsQueryResult(query);

        /// <summary>
        /// The local row is deleted before any remote call, so it disappears from the local store
        /// even when the server call fails or is only queued.
        /// </summary>
        public async Task<bool> DeleteSku(Guid id, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Sku, DataAccessMode.Delete))
                throw new SkuRepoException().UnauthorizedAccessException("DeleteSku");
            await DeleteLocalEntityByWithSaveAsync(i => i.Id == id);

            bool webException = false;

            try
            {
                if (_isOnline)
                {
                    // When online, the server's answer is returned directly and no cache entry is
                    // made.
                    return await _skuRepo.DeleteSku(id);
                }
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                    throw ex;
            }

            // A queued delete reports true. During replay, addToCache is false, so the same
            // offline situation returns false and the sync result stays unsuccessful.
            if (addToCache && (!_isOnline || webException))
            {
                var request = new CachedRequest<SkuDetailDto>()
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = SkuCacheRequestTypes.DeleteSku.AsString(),
                    RequestDto = id.ToString(),
                    DtoTypeName = typeof(Guid).AssemblyQualifiedName
                };
                await CacheRequest(request);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Online, the server's created record is stored locally and returned. Offline, the request
        /// is queued and null is returned, and no local row is created, so the new SKU is not
        /// visible locally until it is replayed.
        /// </summary>
        public async Task<SkuDetailDto> CreateSku(AddSkuDto dto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Sku, DataAccessMode.Create))
                throw new SkuRepoException().UnauthorizedAccessException("CreateSku");

            bool webException = false;

            try
            {
                if (_isOnline)
                {
                    var result = await _skuRepo.CreateSku(dto);
                    using (var context = GetContext())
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
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                    throw ex;
            }

            if (addToCache && (!_isOnline || webException))
            {
                var request = new CachedRequest<SkuDetailDto>()
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = SkuCacheRequestTypes.CreateSku.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    DtoTypeName = dto.GetType().AssemblyQualifiedName
                };

                await CacheRequest(request);
            }

            return null;
        }

        /// <summary>
        /// Online, the server's updated record is stored locally. Offline, the request is queued
        /// and the change is also applied to the local copy, so reads reflect it before sync.
        /// </summary>
        public async Task<SkuDetailDto> UpdateSku(UpdateSkuDto updateDto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Sku, DataAccessMode.Update))
                throw new SkuRepoException().UnauthorizedAccessException("UpdateSku");

            bool webException = false;

            try
            {
                if (_isOnline)
                {
                    var result = await _skuRepo.UpdateSku(updateDto);
                    using (var context = GetContext())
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
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                    throw ex;
            }

            if (addToCache && (!_isOnline || webException))
            {
                // EntityId is recorded so that replay can look up the server's current version
                // before sending the update.
                var request = new CachedRequest<SkuDetailDto>()
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = SkuCacheRequestTypes.Updatesku.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateDto),
                    EntityId = updateDto.Id,
                    DtoTypeName = updateDto.GetType().AssemblyQualifiedName
                };

                await CacheRequest(request);

                using (var context = GetContext())
                {
                    // If no local copy exists, the queued request is the only trace of the change
                    // and null is returned.
                    var result = await GetLocalDetailByAsync(context, i => i.Id == updateDto.Id, true);

                    if (result != null)
                    {
                        await UpdateSkuDetail(result, updateDto, context);
                        result.UpdateAuditProperties();
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Copies the scalar fields, then merges extended properties and removes the ones marked as
        /// deleted from the context set, so the save that follows deletes them.
        /// </summary>
        private async Task UpdateSkuDetail(SkuDetailDto detail, UpdateSkuDto update, TorrimexClientContext context)
        {
            if (update == null)
            {
                detail = null;
                return;
            }

            if (detail == null)
                detail = new SkuDetailDto();

            detail.Name = update.Name;
            detail.Description = update.Description;
            detail.SkuNumber = update.SkuNumber;
            detail.CompanyPrefix = update.CompanyPrefix;
            detail.ItemReference = update.ItemReference;
            detail.CustomPrefix = update.CustomPrefix;
            detail.SkuType = update.SkuType;
            detail.SkuEncodingType = update.SkuEncodingType;
            detail.InnerQuantity = update.InnerQuantity;
            detail.UpperBound = update.UpperBound;
            detail.LowerBound = update.LowerBound;
            detail.AutoCreate = update.AutoCreate;
            detail.ItemCode = update.ItemCode;
            detail.UnitCost = update.UnitCost;
            detail.IsSkuLevelCost = update.IsSkuLevelCost;
            detail.TemplateId = update.TemplateId;
            // The template name is looked up through the offline template repo; if no template is
            // found, TemplateName becomes null.
            var template = await _offlineTemplateRepo.GetTemplateById(detail.TemplateId);
            detail.TemplateName = template?.Name;



            detail.SkuExtendedPropertyList.UpdateSkuExtendedProperties(update.SkuExtendedPropertyList);

            OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.SkuExtendedProperties, detail.SkuExtendedPropertyList);

            // Recurses into the inner SKU only when both sides have one; an inner SKU present only
            // in the update is not added.
            if (detail.InnerSku != null && update.InnerSku != null)
                await UpdateSkuDetail(detail.InnerSku, update.InnerSku, context);
        }

        #endregion

        /// <summary>
        /// Remote only; read permission is checked first, and a connectivity failure yields null.
        /// </summary>
        public async Task<List<Guid>> GetDeletedSkus(long? deletedOnOrAfter)
        {
            if (!_permissionService.HasPermission(PermissionModule.Sku, DataAccessMode.Read))
                throw new SkuRepoException().UnauthorizedAccessException("GetDeletedSkus");

            try
            {
                return await _skuRepo.GetDeletedSkus(deletedOnOrAfter);
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }

                throw ex;
            }
        }

        #region Stock Counts

        /// <summary>
        /// Get Stock Counts of all SKUs
        /// </summary>
        /// <param name="oDataQueryOptions"></param>
        /// <returns></returns>
        public async Task<PageResult<SkuStockCountDto>> GetSkuStockCount(string oDataQueryOptions = null)
        {
            // Stock counts are never stored locally, so each of these methods is remote only and
            // returns null after a connectivity failure.
            try
            {
                return await _skuRepo.GetSkuStockCount(oDataQueryOptions);
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }

                throw ex;
            }
        }

        /// <summary>
        /// Get stock count of all SKUs using the Rest Query
        /// </summary>
        /// <param name="query">Rest Query that must relate to a member of a WarehouseSkuDetail</param>
        /// <returns></returns>
        public async Task<PageResult<SkuStockCountDto>> GetSkuStockCount(IRestQuery<SkuStockCountDto> query)
        {
            try
            {
                return await _skuRepo.GetSkuStockCount(query);
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }

                throw ex;
            }
        }

        /// <summary>
        /// Get Sku stock counts used explicitly by a place
        /// </summary>
        /// <param name="placeId"></param>
        /// <param name="includeChildren"></param>
        /// <returns></returns>
        public async Task<IList<PlaceSkuStockCountDto>> GetSkuStockCountForPlace(Guid placeId, bool includeChildren)
        {
            try
            {
                return await _skuRepo.GetSkuStockCountForPlace(placeId, includeChildren);
            }
            catch (Exception ex)
            {
                if (OfflineRepoBaseHelpers.IsConnectivityException(ex))
                {
                    _onlineConnectivityService.QueueOnlineCheck();
                    return null;
                }

                throw ex;
            }
        }

        #endregion

        #region _

        /// <summary>
        /// The server copy is saved locally inside an awaited Task.Run. The value returned by the
        /// lambda is not used, so the caller receives the server copy whatever DbOperationResult
        /// the save reports.
        /// </summary>
        private async Task<SkuDetailDto> GetSkuDetailInternal(Guid id)
        {
            var sku = await _skuRepo.GetSku(id);

            if (sku != null)
                await Task.Run(async () =>
                {
                    using (var context = GetContext())
                    {
                        switch (await InsertOrUpdateLocalEntityWithSaveAsync(context, sku))
                        {
                            case DbOperationResult.Success:
                                return sku;

                            case DbOperationResult.EntityOutOfDate:
                                return null;

                            default:
                                return null;
                        }
                    }
                }
                );

            return sku;
        }

        /// <summary>
        /// Each summary in the returned page is written to the local store through the base batch
        /// method before the page is returned.
        /// </summary>
        private async Task<PageResult<SkuSummaryDto>> QuerySkusInternal(string oDataQueryOptions)
        {
            var result = await _skuRepo.QuerySkus(oDataQueryOptions);

            if (result != null)
                await Task.Run(async () =>
                {
                    await BatchInsertOrUpdateFromSummaryWithSaveAsync(result.Items.ToList());
                });

            return result;
        }

        #region Media

        /// <summary>
        /// Public overloads pass addToCache true so that uploads made offline are queued.
        /// </summary>
        public async Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto) => await UploadMedia(inputStream, fullFilePath, mediaDto, true);

        /// <summary>
        /// A hyperlink is uploaded through the same path with no stream or file path.
        /// </summary>
        public async Task<bool> UploadHyperlink(UploadMediaDto mediaDto) => await UploadMedia(null, null, mediaDto, true);

        /// <summary>
        /// Requires SKU update permission, then delegates the transfer and any queuing to the base
        /// implementation using the remote SKU repo.
        /// </summary>
        protected override async Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Sku, DataAccessMode.Update))
                throw new ItemRepoException().UnauthorizedAccessException("UploadMedia");

            return await UploadMedia(_skuRepo, inputStream, fullFilePath, mediaDto, addToCache);
        }

        /// <summary>
        /// The base method handles the remote call or the queuing. Only when it reports
        /// HandledOffline is the local copy changed: the matching media is marked Deleted, removed
        /// through the context, and saved.
        /// </summary>
        protected override async Task<SkuDetailDto> DeleteMedia(Guid entityId, Guid mediaId, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Sku, DataAccessMode.Update))
                throw new ItemRepoException().UnauthorizedAccessException("DeleteMedia");

            var result = await DeleteMedia(_skuRepo, entityId, mediaId, addToCache);

            if (result.HandleMethod == OfflineBaseHandleMethod.HandledOffline)
            {
                using (var context = GetContext())
                {
                    var detail = await GetLocalDetailByAsync(context, i => i.Id == entityId);

                    var mediaDelete = detail?.Media?.FirstOrDefault(x => x.Id == mediaId);
                    if (mediaDelete != null)
                        mediaDelete.DbState = TrackingState.Deleted;

                    if (detail?.Media != null)
                        OfflineRepoBaseHelpers.RemoveDeletedListEntities(context.Media, detail.Media);

                    await SaveChangesAsync(context, $"DeleteMedia error: {detail?.Id}");

                    result.ResultDto = detail;
                }
            }

            // In other outcomes, whatever ResultDto the base method set is returned.
            return result?.ResultDto;
        }

        /// <summary>
        /// When HandledOffline, the local copy is updated by clearing the first primary image and
        /// then flagging the chosen media. If the chosen one was already primary it ends up primary
        /// again. If mediaId is not found, the old primary is still cleared, leaving none.
        /// </summary>
        protected override async Task<SkuDetailDto> MakePrimaryImage(Guid entityId, Guid mediaId, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Sku, DataAccessMode.Update))
                throw new ItemRepoException().UnauthorizedAccessException("MakePrimaryImage");

            var result = await MakePrimaryImage(_skuRepo, entityId, mediaId, addToCache);

            if (result.HandleMethod == OfflineBaseHandleMethod.HandledOffline)
            {
                using (var context = GetContext())
                {
                    var detail = await GetLocalDetailByAsync(context, (i => i.Id == entityId));

                    var oldPrimaryMedia = detail?.Media?.FirstOrDefault(x => x.IsPrimaryImage);
                    if (oldPrimaryMedia != null)
                        oldPrimaryMedia.IsPrimaryImage = false;

                    var newPrimaryMedia = detail?.Media?.FirstOrDefault(x => x.Id == mediaId);
                    if (newPrimaryMedia != null)
                        newPrimaryMedia.IsPrimaryImage = true;

                    await SaveChangesAsync(context, $"MakePrimaryImage error: {detail?.Id}");

                    result.ResultDto = detail;
                }
            }

            return result?.ResultDto;
        }

        /// <summary>
        /// Public overloads pass addToCache true, so offline media changes are queued for replay.
        /// </summary>
        public async Task<SkuDetailDto> DeleteMedia(Guid entityId, Guid mediaId) => await DeleteMedia(entityId, mediaId, true);

        public async Task<SkuDetailDto> MakePrimaryImage(Guid entityId, Guid mediaId) => await MakePrimaryImage(entityId, mediaId, true);

        #endregion

        #endregion
    }
}
