/*
 * Provides an offline-first repository for items. Each operation checks the caller's item
 * permission, calls the server through IItemRepo when _isOnline is set, and writes the server's
 * result into the local Entity Framework store. When the client is offline, or a server call fails
 * with a connectivity exception, the operation is serialized into a CachedRequest, queued with
 * CacheRequest, and where possible applied to the local copy so it shows the change at once.
 * HandleSyncCacheRequest later replays those queued requests with addToCache false, checking
 * entity version numbers first. The base-class overrides define how server summaries and details
 * merge into local rows.
 */
namespace Torrimex.Client.Repo.Offline {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Context;
    using Contract.Config;
    using Contract.Repo;
    using Contract.Repo.Offline;
    using Contract.Service;
    using Exceptions;
    using LinqToQuerystring.NETStandard;
    using Microsoft.EntityFrameworkCore;
    using Model;
    using Model.Conversion;
    using Model.Dto;
    using Model.Dto.EntityEventRecords;
    using Model.Dto.Items;
    using Model.Dto.Skus;
    using Model.Enums;
    using Model.Model;
    using Model.Model.Sync;
    using Model.Query;
    using Model.Query.Builder;
    using Newtonsoft.Json;
    using Melvetor.Squid.Logging.Contract;

    /// <summary>
    /// Pairs the server-backed IItemRepo with the local item store. The place, person and SKU
    /// repositories are used only in offline branches, to fill place, parent, person and SKU
    /// display fields on a locally edited item.
    /// </summary>
    public class OfflineBackedItemRepo : OfflineRepoBase<ItemSummaryDto, ItemDetailDto>, IOfflineBackedItemRepo {
        /// <summary>
        /// Server-backed repository. Every online operation, and every server lookup made while
        /// replaying queued requests, goes through it.
        /// </summary>
        private IItemRepo _itemRepo;
        private IOfflineBackedPlaceRepo _offlinePlaceRepo;
        private IOfflineBackedPersonRepo _offlinePersonRepo;
        private IOfflineBackedSkuRepo _offlineSkuRepo;
        /// <summary>
        /// Checked at the start of most public operations before anything is changed. GetItemDetail
        /// and QueryItems consult it only on their local fallback path. GetById, Query,
        /// GetDeletedEntities and GetDetailedEntities do not consult it at all.
        /// </summary>
        private IPermissionService _permissionService;


        public OfflineBackedItemRepo(ILogService logService, IOfflineDbConfig dbConfig, IPermissionService permissionService,
            ITorrimexOnlineConnectivityService onlineConnectivityService, IItemRepo itemRepo, IOfflineBackedPlaceRepo offlinePlaceRepo,
            IOfflineBackedPersonRepo offlinePersonRepo, IOfflineBackedSkuRepo offlineSkuRepo, 
            IAuthorisedHttpTransferConfigService authorisedHttpTransfer)
            : base(logService, dbConfig, onlineConnectivityService, authorisedHttpTransfer) 
        {
            _itemRepo = itemRepo;
            _offlinePlaceRepo = offlinePlaceRepo;
            _offlinePersonRepo = offlinePersonRepo;
            _offlineSkuRepo = offlineSkuRepo;
            _permissionService = permissionService;
            // Inherited flag switched on for this repository; what it controls lives in the base
            // class.
            _syncDetailEntities = true;
        }

        #region Public Methods

        /// <summary>
        /// The public entry points each forward to the overload with addToCache true, so a call
        /// made while offline is queued for later replay. HandleSyncCacheRequest calls the same
        /// overloads with false when it sends a queued request to the server.
        /// </summary>
        public async Task<bool> DeleteItem(Guid itemId) {
            return await DeleteItem(itemId, true);
        }

        public async Task<ItemDetailDto> CreateItem(AddItemDto item) {
            return await CreateItem(item, true);
        }

        public async Task<ItemDetailDto> UpdateItem(UpdateItemDto updateItemDto) {
            return await UpdateItem(updateItemDto, true);
        }

        public async Task<ItemDetailDto> UpdateTag(UpdateItemTagDto updateItemTagDto) {
            return await UpdateTag(updateItemTagDto, true);
        }

        public async Task<ItemDetailDto> UpdateItemPlace(UpdateItemPlaceDto updateItemPlaceDto) {
            return await UpdateItemPlace(updateItemPlaceDto, true);
        }

        /// <summary>
        /// UpdateItemPlaceExternal is served by UpdateItemPlaceFromPast. That method calls the
        /// server's UpdateItemPlaceExternal and queues its request under the
        /// UpdateItemPlaceFromPast type.
        /// </summary>
        public async Task<ItemDetailDto> UpdateItemPlaceExternal(UpdateItemPlaceExternalDto updateItemPlaceDto) {
            return await UpdateItemPlaceFromPast(updateItemPlaceDto, true);
        }

        public async Task<ItemDetailDto> UpdateItemGeoCoordinates(UpdateItemGeoCoordinatesDto updateDto) {
            return await UpdateItemGeoCoordinates(updateDto, true);
        }

        public async Task<ConsumeItemsResultDto> ConsumeItems(ConsumeItemsDto consumeItemsDto) {
            return await ConsumeItems(consumeItemsDto, true);
        }

        public async Task<RestoreItemsResultDto> RestoreItems(RestoreItemsDto restoreItemsDto) {
            return await RestoreItems(restoreItemsDto, true);
        }

        /// <summary>
        /// Deletes one id at a time through the caching DeleteItem and keeps going after a false
        /// result, so every id is attempted. The batch result is false if any single delete
        /// returned false, and true for an empty list. Example: for ids A, B, C where B's server
        /// delete returns false, the result is false, but A and C are still deleted. A
        /// non-connectivity exception stops the loop at the failing id, and later ids are left
        /// untouched.
        /// </summary>
        public async Task<bool> BatchDeleteItems(BatchDeleteItemsDto deleteItemsDto) {
            bool result = true;
            foreach (Guid itemId in deleteItemsDto.ItemIds) {
                var tmpResult = await DeleteItem(itemId);
                if (tmpResult == false) {
                    result = tmpResult;
                }
            }

            return result;
        }

        public async Task<ItemDetailDto> UpdateItemQuantity(UpdateItemQuantityDto dto) {
            return await UpdateItemQuantity(dto, true);
        }

        public async Task<ItemDetailDto> UpdateItemMultiplier(UpdateItemMultiplierDto dto) {
            return await UpdateItemMultiplier(dto, true);
        }

        public async Task<bool> UploadMedia(System.IO.Stream inputStream, string fullFilePath, UploadMediaDto mediaDto) {
            return await UploadMedia(inputStream, fullFilePath, mediaDto, true);
        }

        /// <summary>
        /// A hyperlink goes through the media upload path with no stream and no file path; the link
        /// travels inside mediaDto.
        /// </summary>
        public async Task<bool> UploadHyperlink(UploadMediaDto mediaDto) {
            return await UploadMedia(null, null, mediaDto, true);
        }

        public async Task<ItemDetailDto> DeleteMedia(Guid itemId, Guid mediaId) {
            return await DeleteMedia(itemId, mediaId, true);
        }

        public async Task<ItemDetailDto> MakePrimaryImage(Guid itemId, Guid mediaId) {
            return await MakePrimaryImage(itemId, mediaId, true);
        }

        public async Task<bool> AddItemEventRecord(AddEventRecordDto addDto) {
            return await AddItemEventRecord(addDto, true);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Server-only read used as the base override. A connectivity exception queues an online
        /// check and yields null instead of throwing; any other exception propagates. The local
        /// database is not consulted here. GetItemDetail is the read that falls back to the local
        /// copy.
        /// </summary>
        public override async Task<ItemDetailDto> GetById(Guid id) {
            try {
                return await _itemRepo.GetItemDetail(id);
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Same pattern as GetById. The typed query is turned into its REST query form for the
        /// server. A connectivity failure returns null, not a page, so callers must handle a
        /// missing result.
        /// </summary>
        public override async Task<PageResult<ItemSummaryDto>> Query(IRestQuery<ItemSummaryDto> query) {
            try {
                return await _itemRepo.QueryItems(query.AsRestQuery());
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Applies a server summary to an existing local detail only when the version numbers
        /// differ, in either direction, and reports whether anything changed. Example: local
        /// version 6 with summary version 5 still applies the summary; local 5 with summary 5
        /// returns false. A null current returns false, and NewFromSummary builds new rows instead.
        /// </summary>
        public override bool UpdateFromSummary(ref ItemDetailDto current, ItemSummaryDto update) {
            if (current != null && current.EntityVersionNo != update.EntityVersionNo) {
                current.UpdateFromSummary(update);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a new detail from a summary. This is the only place that passes true to
        /// UpdateFromSummary, the new-entity form of the merge.
        /// </summary>
        public override ItemDetailDto NewFromSummary(ItemSummaryDto update) {
            var detail = new ItemDetailDto();
            detail.UpdateFromSummary(update, true);

            return detail;
        }

        /// <summary>
        /// Prepares a server detail before it is added locally. Thumbnail and friendly file name
        /// come from the media flagged as primary image, or from the first media entry when none is
        /// flagged; with no media both stay as sent. Every media entry marked IsSkuMedia gets a
        /// fresh Guid, so its local Id differs from the Id the server sent. Returns true whenever
        /// it completes.
        /// </summary>
        public override bool AddFromDetail(TorrimexClientContext context, ref ItemDetailDto current) {
            var media = current.Media?.FirstOrDefault(m => m.IsPrimaryImage) ?? current.Media.FirstOrDefault();
            if(media != null) {
                current.Thumbnail = media.ThumbnailUrl;
                current.MediaFriendlyName = media.FriendlyFileName;
            }
            var skuMediaList = current.Media.Where(m => m.IsSkuMedia);
            foreach(var skuMedia in skuMediaList) {
                skuMedia.Id = Guid.NewGuid();
            }
            return true;
        }

        /// <summary>
        /// Unlike UpdateFromSummary, this accepts an equal version and rejects only an older one.
        /// Local 5 with update 5 or 6 applies the update; local 6 with update 5 returns false.
        /// After the merge, child rows marked deleted in the extended property, option, tag and
        /// media lists are removed from their context sets, which is why the context is passed in.
        /// </summary>
        public override bool UpdateFromDetail(TorrimexClientContext context, ref ItemDetailDto current, ItemDetailDto update) {
            if (current != null && current.EntityVersionNo <= update.EntityVersionNo) {
                current.UpdateFromDetail(update);
                context.ItemExtendedProperties.RemoveDeletedListEntities(current.ItemExtendedPropertyList);
                context.EpOptions.RemoveDeletedEpOptions(current.ItemExtendedPropertyList);
                context.Tags.RemoveDeletedListEntities(current.ItemTagList);
                context.ItemMedia.RemoveDeletedListEntities(current.Media);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks the server for ids of items deleted on or after the given value. It returns null
        /// after a connectivity failure, so the base receives null instead of an empty list.
        /// </summary>
        public override async Task<List<Guid>> GetDeletedEntities(long? deletedOnOrAfter) {
            try {
                return await _itemRepo.GetDeletedItems(deletedOnOrAfter);
            }
            catch(Exception ex) {
                if(ex.IsConnectivityException()) {
                    _onlineConnectivityService.QueueOnlineCheck();
                } else {
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Eager-loads an item's child collections: extended properties with their EpOptions, then
        /// tags and media. These are the same lists that UpdateFromDetail prunes.
        /// </summary>
        public override IQueryable<ItemDetailDto> IncludeDetailProperties(IQueryable<ItemDetailDto> query) {
            return query.Include(x => x.ItemExtendedPropertyList).ThenInclude(e => e.EpOptions)
                                         .Include(x => x.ItemTagList).Include(x => x.Media);
        }

        /// <summary>
        /// Only marks the detail for removal in the given context. Nothing is saved here; the
        /// change reaches the database when the caller saves that context.
        /// </summary>
        public override void DeleteEntity(TorrimexClientContext context, ItemDetailDto entity) {
            context.Set<ItemDetailDto>().Remove(entity);
        }

        #endregion

        #region Overriden Sync

        /// <summary>
        /// Replays one queued request against the server. When resolveDto is given, it is a DTO
        /// already produced by conflict resolution and is cast and sent as is. Otherwise the JSON
        /// stored in RequestDto is deserialized to the DTO type for that request type. Every replay
        /// calls the operation with addToCache false, so an offline state during replay does not
        /// queue the request again. A connectivity failure still can, through the webException
        /// branch in each operation.
        /// </summary>
        public async override Task<SyncCacheRequestResult<ItemDetailDto>> HandleSyncCacheRequest(CachedRequest<ItemDetailDto> request, object resolveDto = null)
        {
            var result = new SyncCacheRequestResult<ItemDetailDto>();
            ItemSummaryDto serverItem = null;
            ItemDetailDto detailResult = null;
            bool boolResult = false;
            QueryBuilder<ItemSummaryDto> queryBuilder = null;
            // Holds the consume and restore results, which are neither a detail nor a bool. They
            // count toward success but are never copied into ResultDto.
            object customResult = null;

            // ToItemRequestType converts the stored RequestType string back into the enum value
            // that AsString wrote when the request was cached. A value matching no case leaves all
            // three result holders empty, so the request is reported as not successful.
            switch (request.RequestType.ToItemRequestType())
            {
                case ItemCacheRequestTypes.CreateItem:
                    result.RequestType = SyncCacheRequestType.Create;

                    if (resolveDto == null)
                    {
                        detailResult = await CreateItem(JsonConvert.DeserializeObject<AddItemDto>(request.RequestDto),
                            false);
                    }
                    else
                    {
                        detailResult = await CreateItem((AddItemDto) resolveDto, false);
                    }
                    break;
                case ItemCacheRequestTypes.UpdateItem:
                    result.RequestType = SyncCacheRequestType.Update;

                    // Before an update is replayed, the current server summary is looked up by the
                    // request's entity id. If the server has no such item, nothing is sent and the
                    // request fails. If the server version differs from the request's
                    // EntityVersionNo, the full server detail goes to
                    // TryResolveCachedRequestConflicts, and only a DTO it yields is sent. Equal
                    // versions send the stored DTO unchanged. Example: request at version 4 and
                    // server at 5 goes to resolution.
                    if (resolveDto == null)
                    {
                        queryBuilder =
                            QueryBuilder<ItemSummaryDto>.NewQuery(i => i.Id, request.EntityId,
                                ComparisonOperator.EqualTo);
                        var querySkus = await _itemRepo.QueryItems(queryBuilder.Build());
                        serverItem = querySkus.FirstOrDefault();

                        if (serverItem != null)
                        {
                            if (serverItem.EntityVersionNo != request.EntityVersionNo)
                            {
                                object updatedValue;
                                var serverItemDetail =
                                    await _itemRepo.GetItemDetail(request.EntityId.Value);
                                // A false from conflict resolution leaves detailResult null, so
                                // the request is reported as failed and nothing is sent to the
                                // server.
                                if (TryResolveCachedRequestConflicts(request.Id, serverItemDetail,
                                    out updatedValue))
                                {
                                    detailResult =
                                        await UpdateItem((UpdateItemDto) updatedValue, false);
                                }
                            }
                            else
                            {
                                detailResult = await UpdateItem(
                                    JsonConvert.DeserializeObject<UpdateItemDto>(request.RequestDto), false);
                            }
                        }
                    }
                    else
                    {
                        detailResult = await UpdateItem((UpdateItemDto) resolveDto, false);
                    }
                    break;
                // Uses the same version check as UpdateItem, replaying through UpdateItemPlace. A
                // resolved value is cast to UpdateItemPlaceDto, so resolution must yield that type
                // for this request type.
                case ItemCacheRequestTypes.UpdateItemPlace:
                    result.RequestType = SyncCacheRequestType.Update;
                    if (resolveDto == null)
                    {
                        queryBuilder =
                            QueryBuilder<ItemSummaryDto>.NewQuery(i => i.Id, request.EntityId,
                                ComparisonOperator.EqualTo);
                        var querySkus = await _itemRepo.QueryItems(queryBuilder.Build());
                        serverItem = querySkus.FirstOrDefault();

                        if (serverItem != null)
                        {
                            if (serverItem.EntityVersionNo != request.EntityVersionNo)
                            {
                                object updatedValue;
                                var serverItemDetail =
                                    await _itemRepo.GetItemDetail(request.EntityId.Value);
                                if (TryResolveCachedRequestConflicts(request.Id, serverItemDetail,
                                    out updatedValue))
                                {
                                    detailResult =
                                        await UpdateItemPlace((UpdateItemPlaceDto) updatedValue, false);
                                }
                            }
                            else
                            {
                                detailResult = await UpdateItemPlace(
                                    JsonConvert.DeserializeObject<UpdateItemPlaceDto>(request.RequestDto),
                                    false);
                            }
                        }
                    }
                    else
                    {
                        detailResult = await UpdateItemPlace((UpdateItemPlaceDto) resolveDto, false);
                    }
                    break;
                // Same version check, replaying through UpdateItemPlaceFromPast with
                // UpdateItemPlaceExternalDto as the DTO type.
                case ItemCacheRequestTypes.UpdateItemPlaceFromPast:
                    result.RequestType = SyncCacheRequestType.Update;
                    if (resolveDto == null)
                    {
                        queryBuilder =
                            QueryBuilder<ItemSummaryDto>.NewQuery(i => i.Id, request.EntityId,
                                ComparisonOperator.EqualTo);
                        var querySkus = await _itemRepo.QueryItems(queryBuilder.Build());
                        serverItem = querySkus.FirstOrDefault();

                        if (serverItem != null)
                        {
                            if (serverItem.EntityVersionNo != request.EntityVersionNo)
                            {
                                object updatedValue;
                                var serverItemDetail =
                                    await _itemRepo.GetItemDetail(request.EntityId.Value);
                                if (TryResolveCachedRequestConflicts(request.Id, serverItemDetail,
                                    out updatedValue))
                                {
                                    detailResult =
                                        await UpdateItemPlaceFromPast(
                                            (UpdateItemPlaceExternalDto) updatedValue, false);
                                }
                            }
                            else
                            {
                                detailResult = await UpdateItemPlaceFromPast(
                                    JsonConvert.DeserializeObject<UpdateItemPlaceExternalDto>(request
                                        .RequestDto), false);
                            }
                        }
                    }
                    else
                    {
                        detailResult =
                            await UpdateItemPlaceFromPast((UpdateItemPlaceExternalDto) resolveDto, false);
                    }
                    break;
                case ItemCacheRequestTypes.UpdateItemGPS:
                    result.RequestType = SyncCacheRequestType.Update;
                    if (resolveDto == null)
                    {
                        // A GPS request queued with a null EntityId names its item only by tag
                        // number. UpdateItemGeoCoordinates stores null when ItemId is empty, so
                        // there is no id to compare versions against.
                        if (request.EntityId.HasValue)
                        {
                            queryBuilder =
                                QueryBuilder<ItemSummaryDto>.NewQuery(i => i.Id, request.EntityId,
                                    ComparisonOperator.EqualTo);
                            var querySkus = await _itemRepo.QueryItems(queryBuilder.Build());
                            serverItem = querySkus.FirstOrDefault();

                            if (serverItem != null)
                            {
                                if (serverItem.EntityVersionNo != request.EntityVersionNo)
                                {
                                    object updatedValue;
                                    var serverItemDetail =
                                        await _itemRepo.GetItemDetail(request.EntityId.Value);
                                    if (TryResolveCachedRequestConflicts(request.Id, serverItemDetail,
                                        out updatedValue))
                                    {
                                        detailResult =
                                            await UpdateItemGeoCoordinates(
                                                (UpdateItemGeoCoordinatesDto) updatedValue, false);
                                    }
                                }
                                else
                                {
                                    detailResult = await UpdateItemGeoCoordinates(
                                        JsonConvert.DeserializeObject<UpdateItemGeoCoordinatesDto>(request
                                            .RequestDto), false);
                                }
                            }
                        }
                        else
                        {
                            // Without an entity id the stored coordinates are sent straight to the
                            // server with no version or conflict check.
                            detailResult = await UpdateItemGeoCoordinates(
                                JsonConvert.DeserializeObject<UpdateItemGeoCoordinatesDto>(request.RequestDto),
                                false);
                        }
                    }
                    else
                    {
                        detailResult = await UpdateItemGeoCoordinates((UpdateItemGeoCoordinatesDto) resolveDto,
                            false);
                    }
                    break;
                // Same version check as UpdateItem, replaying through UpdateTag with
                // UpdateItemTagDto.
                case ItemCacheRequestTypes.UpdateItemTag:
                    result.RequestType = SyncCacheRequestType.Update;
                    if (resolveDto == null)
                    {
                        queryBuilder =
                            QueryBuilder<ItemSummaryDto>.NewQuery(i => i.Id, request.EntityId,
                                ComparisonOperator.EqualTo);
                        var querySkus = await _itemRepo.QueryItems(queryBuilder.Build());
                        serverItem = querySkus.FirstOrDefault();

                        if (serverItem != null)
                        {
                            if (serverItem.EntityVersionNo != request.EntityVersionNo)
                            {
                                object updatedValue;
                                var serverItemDetail =
                                    await _itemRepo.GetItemDetail(request.EntityId.Value);
                                if (TryResolveCachedRequestConflicts(request.Id, serverItemDetail,
                                    out updatedValue))
                                {
                                    detailResult =
                                        await UpdateTag((UpdateItemTagDto) updatedValue, false);
                                }
                            }
                            else
                            {
                                detailResult = await UpdateTag(
                                    JsonConvert.DeserializeObject<UpdateItemTagDto>(request.RequestDto), false);
                            }
                        }
                    }
                    else
                    {
                        detailResult = await UpdateTag((UpdateItemTagDto) resolveDto, false);
                    }
                    break;
                // For a delete, RequestDto holds the item id as plain text, as written by
                // DeleteItem. It is therefore parsed with Guid.Parse rather than deserialized as
                // JSON, and a resolved value must be a boxed Guid.
                case ItemCacheRequestTypes.DeleteItem:
                    result.RequestType = SyncCacheRequestType.Delete;

                    if (resolveDto == null)
                    {
                        boolResult = await DeleteItem(Guid.Parse(request.RequestDto), false);
                    }
                    else
                    {
                        boolResult = await DeleteItem((Guid) resolveDto, false);
                    }
                    break;
                // Consume and restore replays skip the version check. Their DTOs carry lists of
                // tag numbers and item ids, not one entity id to compare.
                case ItemCacheRequestTypes.ConsumeItems:
                    result.RequestType = SyncCacheRequestType.Update;

                    if (resolveDto == null)
                    {
                        customResult = await ConsumeItems(JsonConvert.DeserializeObject<ConsumeItemsDto>(request.RequestDto),
                            false);
                    }
                    else
                    {
                        customResult = await ConsumeItems((ConsumeItemsDto) resolveDto, false);
                    }
                    break;
                case ItemCacheRequestTypes.RestoreItems:
                    result.RequestType = SyncCacheRequestType.Update;

                    if(resolveDto == null) {
                        customResult = await RestoreItems(JsonConvert.DeserializeObject<RestoreItemsDto>(request.RequestDto),
                            false);
                    } else {
                        customResult = await RestoreItems((RestoreItemsDto) resolveDto, false);
                    }
                    break;
                // Same version check as UpdateItem, replaying through UpdateItemQuantity. The
                // result is the updated detail, so a success also returns it in ResultDto.
                case ItemCacheRequestTypes.UpdateItemQuantity: {
                    result.RequestType = SyncCacheRequestType.Update;

                    if (resolveDto == null) {
                        queryBuilder =
                            QueryBuilder<ItemSummaryDto>.NewQuery(i => i.Id, request.EntityId,
                                ComparisonOperator.EqualTo);
                        var querySkus = await _itemRepo.QueryItems(queryBuilder.Build());
                        serverItem = querySkus.FirstOrDefault();

                        if (serverItem != null) {
                            if (serverItem.EntityVersionNo != request.EntityVersionNo) {
                                object updatedValue;
                                var serverItemDetail =
                                    await _itemRepo.GetItemDetail(request.EntityId.Value);
                                if (TryResolveCachedRequestConflicts(request.Id, serverItemDetail,
                                    out updatedValue)) {
                                    detailResult =
                                        await UpdateItemQuantity((UpdateItemQuantityDto) updatedValue, false);
                                }
                            } else {
                                detailResult = await UpdateItemQuantity(
                                    JsonConvert.DeserializeObject<UpdateItemQuantityDto>(request.RequestDto), false);
                            }
                        }
                    } else {
                        detailResult = await UpdateItemQuantity((UpdateItemQuantityDto) resolveDto, false);
                    }
                    break;
                }
                // Same version check as UpdateItem, replaying through UpdateItemMultiplier with
                // UpdateItemMultiplierDto.
                case ItemCacheRequestTypes.UpdateItemMultiplier: {
                    result.RequestType = SyncCacheRequestType.Update;

                    if (resolveDto == null) {
                        queryBuilder =
                            QueryBuilder<ItemSummaryDto>.NewQuery(i => i.Id, request.EntityId,
                                ComparisonOperator.EqualTo);
                        var querySkus = await _itemRepo.QueryItems(queryBuilder.Build());
                        serverItem = querySkus.FirstOrDefault();

                        if (serverItem != null) {
                            if (serverItem.EntityVersionNo != request.EntityVersionNo) {
                                object updatedValue;
                                var serverItemDetail =
                                    await _itemRepo.GetItemDetail(request.EntityId.Value);
                                if (TryResolveCachedRequestConflicts(request.Id, serverItemDetail,
                                    out updatedValue)) {
                                    detailResult =
                                        await UpdateItemMultiplier((UpdateItemMultiplierDto) updatedValue, false);
                                }
                            } else {
                                detailResult = await UpdateItemMultiplier(
                                    JsonConvert.DeserializeObject<UpdateItemMultiplierDto>(request.RequestDto), false);
                            }
                        }
                    } else {
                        detailResult = await UpdateItemMultiplier((UpdateItemMultiplierDto) resolveDto, false);
                    }
                    break;
                }
                // Event records are replayed as creates with no version check. The bool returned
                // by the server is the only success signal.
                case ItemCacheRequestTypes.AddItemEventRecord:
                result.RequestType = SyncCacheRequestType.Create;

                if (resolveDto == null) {
                    boolResult = await AddItemEventRecord(JsonConvert.DeserializeObject<AddEventRecordDto>(request.RequestDto), false);
                } else {
                    boolResult = await AddItemEventRecord((AddEventRecordDto)resolveDto, false);
                }
                break;
            }

            // Example: a replayed delete that returns true gives Success true with a null
            // ResultDto. An update whose server item no longer exists leaves detailResult null and
            // Success false, and the default result is returned unchanged.
            if (detailResult != null || boolResult || customResult != null)
            {
                result.Success = true;
                result.ResultDto = detailResult;
            }

            return result;
        }

        /// <summary>
        /// Fetches full server details for a batch of ids in one call. There is no permission check
        /// or connectivity handling here, so any exception reaches the caller.
        /// </summary>
        public async override Task<List<ItemDetailDto>> GetDetailedEntities(IEnumerable<Guid> ids)
        {
            var dto = new GetDetailedItemsDto { ItemIds = ids.ToList() };
            return await _itemRepo.GetDetailedItems(dto);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads from the server when online and falls back to the local copy when offline or after
        /// a connectivity exception. The ReadOwn permission is checked only on the local path. A
        /// null from the server while online is returned as is, without consulting the local store.
        /// </summary>
        public async Task<ItemDetailDto> GetItemDetail(Guid id) {
            ItemDetailDto result = null;
            bool webException = false;
            try {
                if (_isOnline) {
                    // GetItemDetailInternal also writes the server copy into the local store
                    // before returning, so a later offline read can find it.
                    result = await GetItemDetailInternal(id);
                }
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            if (!_isOnline || webException) {
                if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                    Model.Enums.DataAccessMode.ReadOwn)) {
                    throw new ItemRepoException().UnauthorizedAccessException(nameof(GetItemDetail));
                }

                using (var context = GetContext()) {
                    result = await GetLocalDetailByAsync(context, i => i.Id == id);
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the same online-then-local pattern as GetItemDetail, taking raw OData query
        /// options. Online results are merged into the local store; the local fallback runs the
        /// same options against stored details.
        /// </summary>
        public async Task<PageResult<ItemSummaryDto>> QueryItems(string oDataQueryOptions = null) {
            PageResult<ItemSummaryDto> result = null;
            bool webException = false;
            try {
                if (_isOnline) {
                    result = await QueryItemsInternal(oDataQueryOptions);
                }
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            if (!_isOnline || webException) {
                // not authorised
                if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                    Model.Enums.DataAccessMode.ReadOwn)) {
                    throw new ItemRepoException().UnauthorizedAccessException(nameof(QueryItems));
                }

                // Every exception raised by the local query is caught and discarded, so a failing
                // local query returns null rather than throwing.
                try {
                    // topSkip starts as a default TopSkip. When oDataQueryOptions is null, the
                    // null-conditional skips ExtractTopSkip, so topSkip keeps this default and
                    // parsedOdata is null.
                    var topSkip = new LinqToQuerystring.NETStandard.TopSkip();
                    using (var context = GetContext()) {
                        var query = context.ItemDetails;
                        var parsedOdata = oDataQueryOptions?.ExtractTopSkip(out topSkip);
                        // ExtractTopSkip removes paging from the options, so only the filter part
                        // runs against local details. All matches are loaded before paging, so the
                        // total is counted over the full filtered set. Example: 50 local matches
                        // with $top=10 and $skip=20 give items 21 to 30 and a total of 50.
                        var filteredEntities = await query.LinqToQuerystring<ItemDetailDto>(parsedOdata, false).ToListAsync();
                        var totalCount = filteredEntities.Count();

                        result = new PageResult<ItemSummaryDto>(filteredEntities.AsQueryable().ApplyTopSkip(topSkip).ToList(), null, totalCount);

                    }
                }
                catch (Exception ex) {

                }
            }

            return result;
        }

        public async Task<PageResult<ItemSummaryDto>> QueryItems(IRestQuery<ItemSummaryDto> query) {
            return await QueryItems(query.AsRestQuery());
        }

        /// <summary>
        /// Wraps the page in a query result tied to the original query for continuation. A null
        /// page, from an online null or a local query that threw, stays null.
        /// </summary>
        public async Task<IQueryResult<ItemSummaryDto>> QueryItemsContinuation(IRestQuery<ItemSummaryDto> query) {
            var result = await QueryItems(query.AsRestQuery());
            return result?.AsQueryResult(query);
        }

        /// <summary>
        /// Deletes the item in an offline first approach.
        /// The item is always removed from the local offline DB first.
        /// Online Behavior: Deletes the item on the Server. Adds to sync cache if connection to server fails.
        /// Offline Behavior: Adds to sync cache to delete on the Server later when back online.
        /// </summary>
        /// <param name="itemId">Guid Id of the item to delete</param>
        public async Task<bool> DeleteItem(Guid itemId, bool addToCache = true) {
            // Delete permission is checked before anything changes, so an unauthorized call leaves
            // the local row in place.
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Delete)) {
                throw new ItemRepoException().UnauthorizedAccessException(nameof(DeleteItem));
            }

            // always perform delete locally, so that it behaves similar to the online dataset - to remove when offline.
            await DeleteLocalEntityByWithSaveAsync(i => i.Id == itemId);

            var webException = false;
            try {
                if (_isOnline) {
                    // While online, the server's bool is returned directly and nothing is queued,
                    // even when the server reports false. The local row has already been deleted
                    // by then.
                    return await _itemRepo.DeleteItem(itemId);
                }
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            // The condition groups as (addToCache && !_isOnline) || webException, so a
            // connectivity failure queues the request even when addToCache is false. When offline
            // with addToCache false, nothing is queued and false is returned. The same condition
            // guards queuing in every operation below.
            if (addToCache && !_isOnline || webException) {
                // RequestDto stores the Guid's string form, which the delete replay parses back
                // with Guid.Parse.
                var request = new CachedRequest<ItemDetailDto> {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ItemCacheRequestTypes.DeleteItem.AsString(),
                    RequestDto = itemId.ToString(),
                    DtoTypeName = typeof(Guid).AssemblyQualifiedName
                };
                await CacheRequest(request);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Performs the create in an offline first approach. Always calls the Server endpoint unless it fails with web exceptions.
        /// Also always adds the result of the endpoint to the Local Db.
        /// Online Behavior: Calls the Server and propagates the result to the Dto.
        /// Offline Behavior: Adds the result to the CacheCall records so that it can be performed later. Always returns null because
        ///                   it does not have a result to propagate back to the UI.
        /// </summary>
        public async Task<ItemDetailDto> CreateItem(AddItemDto item, bool addToCache = true) {
            // While offline, no local row is created; the add is only queued. Null is returned
            // whether the add was queued or nothing was done, so the return value alone does not
            // tell the two apart.
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Create)) {
                throw new ItemRepoException().UnauthorizedAccessException(nameof(CreateItem));
            }

            var webException = false;
            try {
                if (_isOnline) {
                    var result = await _itemRepo.CreateItem(item);
                    using (var context = GetContext()) {
                        // The server's returned detail, not the submitted AddItemDto, is written
                        // locally, so the local row matches what the server holds.
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);

                        return result;
                    }
                }
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            if (addToCache && !_isOnline || webException) {
                var request = new CachedRequest<ItemDetailDto> {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ItemCacheRequestTypes.CreateItem.AsString(),
                    RequestDto = JsonConvert.SerializeObject(item),
                    DtoTypeName = item.GetType().AssemblyQualifiedName
                };
                await CacheRequest(request);

                return null;
            }

            return null;
        }

        /// <summary>
        /// The permission failure is reported under the name UpdateItemTag, not the method name.
        /// </summary>
        public async Task<ItemDetailDto> UpdateTag(UpdateItemTagDto updateItemTagDto, bool addToCache = true) {
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Update)) {
                throw new ItemRepoException().UnauthorizedAccessException("UpdateItemTag");
            }

            var webException = false;
            try {
                if (_isOnline) {
                    var result = await _itemRepo.UpdateTag(updateItemTagDto);

                    // so that it supports offline
                    using (var context = GetContext()) {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            if (addToCache && !_isOnline || webException) {
                var request = new CachedRequest<ItemDetailDto> {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ItemCacheRequestTypes.UpdateItemTag.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateItemTagDto),
                    EntityId = updateItemTagDto.Id,
                    DtoTypeName = updateItemTagDto.GetType().AssemblyQualifiedName
                };
                await CacheRequest(request);

                // Offline Performs the Update to the Detail DTO
                using (var context = GetContext()) {
                    // The offline edit is applied only if the item exists locally. The request
                    // stays queued either way, and null is returned for an item not held locally.
                    var result = await GetLocalDetailByAsync(context, i => i.Id == updateItemTagDto.Id, true);
                    if (result != null) {
                        // After the tag list is merged, rows marked deleted are removed from the
                        // Tags set. TagNumber and TagType are then taken from the first tag not in
                        // the Deleted state. Example: tags [A deleted, B] give B's number and
                        // type; if every tag is deleted, both become null.
                        result.ItemTagList.UpdateTagList(updateItemTagDto.ItemTagList, result);
                        context.Tags.RemoveDeletedListEntities(result.ItemTagList);
                        result.TagNumber = result.ItemTagList
                            .FirstOrDefault(t => t.DbState != TrackingState.Deleted)?.TagNumber;
                        result.TagType = result.ItemTagList
                            .FirstOrDefault(t => t.DbState != TrackingState.Deleted)?.TagType;
                        result.UpdateAuditProperties();

                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }

                    return result;
                }
            }

            return null;
        }

        public async Task<ItemDetailDto> UpdateItemPlace(UpdateItemPlaceDto updateItemPlaceDto, bool addToCache = true) {
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Update)) {
                throw new ItemRepoException().UnauthorizedAccessException(nameof(UpdateItemPlace));
            }

            var webException = false;
            try {
                if (_isOnline) {
                    var result = await _itemRepo.UpdateItemPlace(updateItemPlaceDto);

                    // so that it supports offline
                    using (var context = GetContext()) {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            if (addToCache && !_isOnline || webException) {
                var request = new CachedRequest<ItemDetailDto> {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ItemCacheRequestTypes.UpdateItemPlace.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateItemPlaceDto),
                    EntityId = updateItemPlaceDto.Id,
                    DtoTypeName = updateItemPlaceDto.GetType().AssemblyQualifiedName
                };
                await CacheRequest(request);

                // Offline Performs the Update to the Detail DTO
                using (var context = GetContext()) {
                    var result = await GetLocalDetailByAsync(context, i => i.Id == updateItemPlaceDto.Id, true);
                    if (result != null) {
                        // PlaceId is set from the DTO first. PlaceName comes from the local place
                        // repository, so an unknown place id leaves PlaceName null while PlaceId
                        // still changes.
                        result.PlaceId = updateItemPlaceDto.NewPlaceId;
                        var place = await _offlinePlaceRepo.GetPlaceById(updateItemPlaceDto.NewPlaceId);
                        result.PlaceName = place?.Name;
                        result.UpdateAuditProperties();

                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the same local change as UpdateItemPlace. Only the server call,
        /// UpdateItemPlaceExternal, and the queued request type differ.
        /// </summary>
        public async Task<ItemDetailDto> UpdateItemPlaceFromPast(UpdateItemPlaceExternalDto updateItemPlaceDto, bool addToCache = true) {
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Update)) {
                throw new ItemRepoException().UnauthorizedAccessException(nameof(UpdateItemPlaceFromPast));
            }

            var webException = false;
            try {
                if (_isOnline) {
                    var result = await _itemRepo.UpdateItemPlaceExternal(updateItemPlaceDto);

                    // so that it supports offline
                    using (var context = GetContext()) {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            if (addToCache && !_isOnline || webException) {
                var request = new CachedRequest<ItemDetailDto> {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ItemCacheRequestTypes.UpdateItemPlaceFromPast.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateItemPlaceDto),
                    EntityId = updateItemPlaceDto.Id,
                    DtoTypeName = updateItemPlaceDto.GetType().AssemblyQualifiedName
                };
                await CacheRequest(request);

                // Offline Performs the Update to the Detail DTO
                using (var context = GetContext()) {
                    var result = await GetLocalDetailByAsync(context, i => i.Id == updateItemPlaceDto.Id, true);
                    if (result != null) {
                        result.PlaceId = updateItemPlaceDto.NewPlaceId;
                        var place = await _offlinePlaceRepo.GetPlaceById(updateItemPlaceDto.NewPlaceId);
                        result.PlaceName = place?.Name;
                        result.UpdateAuditProperties();

                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }

                    return result;
                }
            }

            return null;
        }

        public async Task<ItemDetailDto> UpdateItemGeoCoordinates(UpdateItemGeoCoordinatesDto updateDto, bool addToCache = true) {
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Update)) {
                throw new ItemRepoException().UnauthorizedAccessException(nameof(UpdateItemGeoCoordinates));
            }

            var webException = false;
            try {
                ItemDetailDto result;
                if (_isOnline) {
                    result = await _itemRepo.UpdateItemGeoCoordinates(updateDto);

                    // so that it supports offline
                    using (var context = GetContext()) {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            if (addToCache && !_isOnline || webException) {
                // An empty ItemId is stored as a null EntityId. That null is what makes the GPS
                // replay skip its version check.
                var request = new CachedRequest<ItemDetailDto> {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ItemCacheRequestTypes.UpdateItemGPS.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateDto),
                    EntityId = Guid.Empty.Equals(updateDto.ItemId) ? (Guid?) null : updateDto.ItemId,
                    DtoTypeName = updateDto.GetType().AssemblyQualifiedName
                };
                await CacheRequest(request);

                // Offline Performs the Update to the Detail DTO
                using (var context = GetContext()) {
                    // With an item id, the local item is found by id. Without one, it is found by
                    // TagNumber among RFID tags only, so an item whose matching tag is of another
                    // type is not found.
                    var result = !Guid.Empty.Equals(updateDto.ItemId) ?
                                        await GetLocalDetailByAsync(context, i => i.Id == updateDto.ItemId, true) :
                                        await GetLocalDetailByAsync(context, i => i.TagNumber == updateDto.TagNumber && i.TagType == Model.Enums.TagType.Rfid, true);

                    if(result != null) {
                        result.UpdateItemGeoCoordinates(updateDto);
                        // set place if item has geo record - mimics online functionality
                        var place = await _offlinePlaceRepo.GetPlaceFromGpsPoint(updateDto.Latitude, updateDto.Longitude);
                        // If the place repository returns a place for these coordinates, the item
                        // is moved to that place. Otherwise the item's previous PlaceId and
                        // PlaceName are kept.
                        if(place != null) {
                            result.PlaceId = place.Id;
                            result.PlaceName = place.Name;
                        }

                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }

                    return result;
                }
            }

            return null;
        }

        public async Task<ItemDetailDto> UpdateItem(UpdateItemDto updateItemDto, bool addToCache = true) {
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Update)) {
                throw new ItemRepoException().UnauthorizedAccessException(nameof(UpdateItem));
            }

            var webException = false;
            try {
                if (_isOnline) {
                    var result = await _itemRepo.UpdateItem(updateItemDto);

                    // so that it supports offline
                    using (var context = GetContext()) {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                        return result;
                    }
                }
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            if (addToCache && !_isOnline || webException) {
                var request = new CachedRequest<ItemDetailDto> {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ItemCacheRequestTypes.UpdateItem.AsString(),
                    RequestDto = JsonConvert.SerializeObject(updateItemDto),
                    EntityId = updateItemDto.Id,
                    DtoTypeName = updateItemDto.GetType().AssemblyQualifiedName
                };
                await CacheRequest(request);

                // Offline Performs the Update to the Detail DTO
                using (var context = GetContext()) {
                    var result = await GetLocalDetailByAsync(context, i => i.Id == updateItemDto.Id, true);
                    if (result != null) {
                        // The parent id is copied as given. The parent's name is read from the
                        // local item store, so an unknown parent leaves ParentItemName null, and
                        // clearing the parent sets it to an empty string.
                        result.ParentItemId = updateItemDto.ParentId;
                        if (updateItemDto.ParentId.HasValue) {
                            var parenItem = await GetLocalDetailByAsync(context, l => l.Id == updateItemDto.ParentId.Value);
                            result.ParentItemName = parenItem?.Name;
                        } else {
                            result.ParentItemName = "";
                        }

                        result.SkuId = updateItemDto.SkuId;
                        // SKU name, number and bounds are copied from the locally stored SKU. If
                        // that SKU is not found locally, all four become null while SkuId still
                        // changes.
                        var sku = await _offlineSkuRepo.GetSku(updateItemDto.SkuId);
                        // this will only allow admin level to change Item Skus
                        result.SkuName = sku?.Name;
                        result.SkuNumber = sku?.SkuNumber;
                        result.UpperBound = sku?.UpperBound;
                        result.LowerBound = sku?.LowerBound;

                        result.PersonId = updateItemDto.PersonId;
                        if(updateItemDto.PersonId.HasValue) {
                            var person = await _offlinePersonRepo.GetPersonById(updateItemDto.PersonId.Value);
                            // The person's name is the given name and surname joined with a space.
                            // If the person is not found locally, both parts are null and the
                            // result is a single space, not null or empty.
                            result.PersonName = person?.GivenName + " " + person?.Surname;
                        } else {
                            result.PersonName = "";
                        }

                        result.Name = updateItemDto.Name;
                        result.Description = updateItemDto.Description;
                        result.AssetNumber = updateItemDto.AssetNumber;
                        // Extended property changes are merged into the existing list first.
                        // Entries marked deleted are then removed from the context set, so the
                        // save drops those rows.
                        result.ItemExtendedPropertyList
                            .UpdateItemExtendedProperties(updateItemDto.ItemExtendedPropertyList);
                        context.ItemExtendedProperties
                            .RemoveDeletedListEntities(result.ItemExtendedPropertyList);

                        result.UpdateAuditProperties();

                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// DOES NOT APPLY CACHING UNLESS CALLED OFFLINE
        /// </summary>
        public async Task<ConsumeItemsResultDto> ConsumeItems(ConsumeItemsDto consumeItemsDto, bool addToCache = true) {
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Update)) {
                throw new ItemRepoException().UnauthorizedAccessException(nameof(ConsumeItems));
            }

            var webException = false;
            try {
                // Cannot cache online since code requires the return result
                if (_isOnline) {
                    // While online, the server result is returned as is. When it is non-null and
                    // addToCache is true, local copies found by tag number are marked Consumed.
                    // With addToCache false, as during replay, local rows are left unchanged here.
                    var result = await _itemRepo.ConsumeItems(consumeItemsDto);
                    if (result != null && addToCache)
                    {
                        using(var context = GetContext()) {
                            // update in distributed order from online
                            foreach (var t in consumeItemsDto.TagNumbers.ToList()) {
                                var item = await GetLocalDetailByAsync(context, i => i.TagNumber == t, true);
                                if(item != null) {
                                    item.UpdateItemState(ItemStateType.Consumed);
                                    await InsertOrUpdateLocalEntityWithSaveAsync(context, item);
                                }
                            }
                        }
                    }

                    return result;
                }
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            if (addToCache && !_isOnline || webException) {
                var request = new CachedRequest<ItemDetailDto> {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ItemCacheRequestTypes.ConsumeItems.AsString(),
                    RequestDto = JsonConvert.SerializeObject(consumeItemsDto),
                    DtoTypeName = consumeItemsDto.GetType().AssemblyQualifiedName
                };
                await CacheRequest(request);

                // The result built here lists only local misses, since the server has not yet seen
                // the request.
                var consumeResult = new ConsumeItemsResultDto();

                using (var context = GetContext()) {
                    // Tag numbers are processed first, then item ids. Each found item is marked
                    // Consumed and saved, and each miss is reported as ItemNotFoundLocally.
                    // Example: tags [T1, T2] where only T1 exists locally, with no ids, yields one
                    // error for T2.
                    foreach (var t in consumeItemsDto.TagNumbers.ToList()) {
                        var item = await GetLocalDetailByAsync(context, i => i.TagNumber == t, true);
                        if (item != null) {
                            item.UpdateItemState(ItemStateType.Consumed);
                            await InsertOrUpdateLocalEntityWithSaveAsync(context, item);
                        }
                        else {
                            consumeResult.ItemsNotConsumed.Add(new ItemConsumeErrorDto {
                                TagNumber = t,
                                ItemConsumeError = ItemConsumeError.ItemNotFoundLocally
                            });
                        }
                    }

                    // enforces order of guids as provided - 'all guid or any guids'
                    foreach (var t in consumeItemsDto.ItemIds.ToList()) {
                        var item = await GetLocalDetailByAsync(context, i => i.Id == t, true);
                        if (item != null) {
                            item.UpdateItemState(ItemStateType.Consumed);
                            await InsertOrUpdateLocalEntityWithSaveAsync(context, item);
                        }
                        else {
                            consumeResult.ItemsNotConsumed.Add(new ItemConsumeErrorDto {
                                ItemId = t,
                                ItemConsumeError = ItemConsumeError.ItemNotFoundLocally
                            });
                        }
                    }
                }

                return consumeResult;
            }

            return null;
        }

        /// <summary>
        /// Mirrors ConsumeItems with the target state Active. Offline misses are reported in
        /// ItemsNotRestored instead of ItemsNotConsumed.
        /// </summary>
        public async Task<RestoreItemsResultDto> RestoreItems(RestoreItemsDto restoreItemsDto, bool addToCache = true) {
            if (!_permissionService.HasPermission(PermissionModule.Item, DataAccessMode.Update)) {
                throw new ItemRepoException().UnauthorizedAccessException(nameof(RestoreItems));
            }

            var webException = false;
            try {
                // Cannot cache online since code requires the return result.
                if (_isOnline) {
                    // As in ConsumeItems, only local copies matched by tag number are updated
                    // after a successful online call, and only when addToCache is true.
                    var result = await _itemRepo.RestoreItems(restoreItemsDto);
                    if (result != null && addToCache) {
                        using (var context = GetContext()) {
                            // Update in distributed order from online.
                            foreach (var t in restoreItemsDto.TagNumbers.ToList()) {
                                var item = await GetLocalDetailByAsync(context, i => i.TagNumber == t, true);
                                if (item != null) {
                                    item.UpdateItemState(ItemStateType.Active);
                                    await InsertOrUpdateLocalEntityWithSaveAsync(context, item);
                                }
                            }
                        }
                    }

                    return result;
                }
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            if (addToCache && !_isOnline || webException) {
                var request = new CachedRequest<ItemDetailDto> {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ItemCacheRequestTypes.RestoreItems.AsString(),
                    RequestDto = JsonConvert.SerializeObject(restoreItemsDto),
                    DtoTypeName = restoreItemsDto.GetType().AssemblyQualifiedName
                };
                await CacheRequest(request);

                var restoreResult = new RestoreItemsResultDto();

                using (var context = GetContext()) {
                    // Tag numbers first, then ids. Each found item is set Active and saved, and
                    // each miss becomes an ItemNotFoundLocally error in the returned result.
                    foreach (var t in restoreItemsDto.TagNumbers.ToList()) {
                        var item = await GetLocalDetailByAsync(context, i => i.TagNumber == t, true);
                        if (item != null) {
                            item.UpdateItemState(ItemStateType.Active);
                            await InsertOrUpdateLocalEntityWithSaveAsync(context, item);
                        }
                        else {
                            restoreResult.ItemsNotRestored.Add(new ItemRestoreErrorDto {
                                TagNumber = t,
                                ItemRestoreError = ItemRestoreError.ItemNotFoundLocally
                            });
                        }
                    }

                    // Enforces order of guids as provided - 'all guid or any guids'.
                    foreach (var t in restoreItemsDto.ItemIds.ToList()) {
                        var item = await GetLocalDetailByAsync(context, i => i.Id == t, true);
                        if (item != null) {
                            item.UpdateItemState(ItemStateType.Active);
                            await InsertOrUpdateLocalEntityWithSaveAsync(context, item);
                        }
                        else {
                            restoreResult.ItemsNotRestored.Add(new ItemRestoreErrorDto {
                                ItemId = t,
                                ItemRestoreError = ItemRestoreError.ItemNotFoundLocally
                            });
                        }
                    }
                }

                return restoreResult;
            }

            return null;
        }

        /// <summary>
        /// Permission-checked form of GetDeletedEntities. ReadOwn is required, then the server is
        /// asked directly with no local fallback; a connectivity failure returns null.
        /// </summary>
        public async Task<List<Guid>> GetDeletedItems(long? deletedOnOrAfter) {
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.ReadOwn)) {
                throw new ItemRepoException()
                    .UnauthorizedAccessException(nameof(GetDeletedItems));
            }

            try {
                return await _itemRepo.GetDeletedItems(deletedOnOrAfter);
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Server-only, with no queuing. A connectivity failure queues an online check and returns
        /// false, and nothing is changed locally.
        /// </summary>
        public async Task<bool> ClearItems(ClearItemStateDto clearItemsDto) {
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Update)) {
                throw new ItemRepoException()
                    .UnauthorizedAccessException(nameof(ClearItems));
            }

            try {   
                return await _itemRepo.ClearItems(clearItemsDto);
            }
            catch(Exception ex) {
                if(ex.IsConnectivityException()) {
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            return false;
        }

        /// <summary>
        /// Offline, the queued request is keyed by dto.ItemId, and only Quantity and the audit
        /// fields change on the local copy.
        /// </summary>
        public async Task<ItemDetailDto> UpdateItemQuantity(UpdateItemQuantityDto dto, bool addToCache = true) {
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Update)) {
                throw new ItemRepoException().UnauthorizedAccessException(nameof(UpdateItemQuantity));
            }

            var webException = false;
            try {
                if (_isOnline) {
                    var result = await _itemRepo.UpdateItemQuantity(dto);

                    // so that it supports offline
                    using (var context = GetContext()) {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }

                    return result;
                }
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            if (addToCache && !_isOnline || webException) {
                var request = new CachedRequest<ItemDetailDto> {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ItemCacheRequestTypes.UpdateItemQuantity.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    EntityId = dto.ItemId,
                    DtoTypeName = dto.GetType().AssemblyQualifiedName
                };
                await CacheRequest(request);

                // Offline Performs the Update to the Detail DTO
                using (var context = GetContext()) {
                    var result = await GetLocalDetailByAsync(context, i => i.Id == dto.ItemId, true);
                    if (result != null) {
                        result.Quantity = dto.Quantity;
                        result.UpdateAuditProperties();

                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Same structure as UpdateItemQuantity, changing Multiplier instead of Quantity.
        /// </summary>
        public async Task<ItemDetailDto> UpdateItemMultiplier(UpdateItemMultiplierDto dto, bool addToCache = true) {
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Update)) {
                throw new ItemRepoException().UnauthorizedAccessException(nameof(UpdateItemMultiplier));
            }

            var webException = false;
            try {
                if (_isOnline) {
                    var result = await _itemRepo.UpdateItemMultiplier(dto);

                    // so that it supports offline
                    using (var context = GetContext()) {
                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }

                    return result;
                }
            }
            catch (Exception ex) {
                if (ex.IsConnectivityException()) {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else {
                    throw;
                }
            }

            if (addToCache && !_isOnline || webException) {
                var request = new CachedRequest<ItemDetailDto> {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ItemCacheRequestTypes.UpdateItemMultiplier.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    EntityId = dto.ItemId,
                    DtoTypeName = dto.GetType().AssemblyQualifiedName
                };
                await CacheRequest(request);

                // Offline Performs the Update to the Detail DTO
                using (var context = GetContext()) {
                    var result = await GetLocalDetailByAsync(context, i => i.Id == dto.ItemId, true);
                    if (result != null) {
                        result.Multiplier = dto.Multiplier;
                        result.UpdateAuditProperties();

                        await InsertOrUpdateLocalEntityWithSaveAsync(context, result);
                    }

                    return result;
                }
            }

            return null;
        }

        protected override async Task<bool> UploadMedia(System.IO.Stream inputStream, string fullFilePath, UploadMediaDto mediaDto, bool addToCache = true) {
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Update)) {
                throw new ItemRepoException().UnauthorizedAccessException("UploadMedia");
            }

            // After the permission check, the online item repository is handed to the base
            // overload, which does the upload work and the queuing.
            return await UploadMedia(_itemRepo, inputStream, fullFilePath, mediaDto, addToCache);
        }

        protected override async Task<ItemDetailDto> DeleteMedia(Guid itemId, Guid mediaId, bool addToCache = true) {
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Update)) {
                throw new ItemRepoException().UnauthorizedAccessException("DeleteMedia");
            }

            // The base overload reports how the request was handled, and only a HandledOffline
            // result triggers the local edit. The media entry is marked Deleted, deleted media
            // rows are removed from the context, and the changes are saved. The reloaded detail
            // then becomes the returned result.
            var result = await DeleteMedia(_itemRepo, itemId, mediaId, addToCache);
            if (result.HandleMethod == OfflineBaseHandleMethod.HandledOffline) {
                using (var context = GetContext()) {
                    var detail = await GetLocalDetailByAsync(context, i => i.Id == itemId);
                    var media = detail?.Media?.FirstOrDefault(x => x.Id == mediaId);
                    if (media != null)
                        media.DbState = TrackingState.Deleted;
                    if (detail?.Media != null)
                        context.ItemMedia.RemoveDeletedListEntities(detail.Media);
                    await SaveChangesAsync(context, $"DeleteMedia error: {detail?.Id}");
                    result.ResultDto = detail;
                }
            }

            return result?.ResultDto;
        }

        protected override async Task<ItemDetailDto> MakePrimaryImage(Guid itemId, Guid mediaId, bool addToCache = true) {
            if (!_permissionService.HasPermission(Model.Enums.PermissionModule.Item,
                Model.Enums.DataAccessMode.Update)) {
                throw new ItemRepoException().UnauthorizedAccessException("MakePrimaryImage");
            }

            var result = await MakePrimaryImage(_itemRepo, itemId, mediaId, addToCache);
            if (result.HandleMethod == OfflineBaseHandleMethod.HandledOffline) {
                using (var context = GetContext()) {
                    var detail = await GetLocalDetailByAsync(context, i => i.Id == itemId);
                    // The first media flagged primary is cleared before the chosen media is
                    // flagged. An unknown mediaId therefore still clears the previous primary and
                    // leaves none set.
                    var currentPrimary = detail?.Media?.FirstOrDefault(x => x.IsPrimaryImage);
                    if (currentPrimary != null) {
                        currentPrimary.IsPrimaryImage = false;
                    }
                    var newPrimary = detail?.Media?.FirstOrDefault(x => x.Id == mediaId);
                    if (newPrimary != null)
                        newPrimary.IsPrimaryImage = true;
                    await SaveChangesAsync(context, $"MakePrimaryImage error: {detail?.Id}");
                    result.ResultDto = detail;
                }
            }

            return result?.ResultDto;
        }

        /// <summary>
        /// Nothing is written locally for an event record. Offline, the record is only queued and
        /// true is returned, even though the server has not received it yet.
        /// </summary>
        public async Task<bool> AddItemEventRecord(AddEventRecordDto dto, bool addToCache = true)
        {
            if (!_permissionService.HasPermission(PermissionModule.Item, DataAccessMode.Update))
                throw new PersonRepoException().UnauthorizedAccessException(nameof(AddItemEventRecord));

            var webException = false;
            try
            {
                if (_isOnline)
                {
                    var result = await _itemRepo.AddItemEventRecord(dto);
                    return result;
                }
            }
            catch (Exception ex)
            {
                if (ex.IsConnectivityException())
                {
                    webException = true;
                    _onlineConnectivityService.QueueOnlineCheck();
                }
                else
                {
                    throw;
                }
            }

            if (addToCache && !_isOnline || webException)
            {
                var request = new CachedRequest<ItemDetailDto>
                {
                    RequestTime = DateTimeOffset.UtcNow,
                    RequestType = ItemCacheRequestTypes.AddItemEventRecord.AsString(),
                    RequestDto = JsonConvert.SerializeObject(dto),
                    DtoTypeName = dto.GetType().AssemblyQualifiedName
                };
                await CacheRequest(request);

                return true;
            }

            return false;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The server detail is written to the local store, through a Task.Run task that is awaited
        /// before returning. The caller gets the server item whatever the local save result was;
        /// the lambda's return value is not used.
        /// </summary>
        private async Task<ItemDetailDto> GetItemDetailInternal(Guid id) {
            var item = await _itemRepo.GetItemDetail(id);
            if (item != null) {
                // online DB is always the base list and NEVER has unsynced data
                var saveTask = Task.Run(async () => {
                    using (var context = GetContext()) {
                        var saveResult = await InsertOrUpdateLocalEntityWithSaveAsync(context, item);
                        switch (saveResult) {
                            case DbOperationResult.Added:
                            return item;
                            case DbOperationResult.Rejected:
                            return null;
                            default:
                            return null;
                        }
                    }
                });
                await saveTask;
            }

            return item;
        }

        /// <summary>
        /// Each page of server summaries is merged into the local store in one batch before the
        /// page is returned, so later offline queries can see those items. A null page skips the
        /// merge.
        /// </summary>
        private async Task<PageResult<ItemSummaryDto>> QueryItemsInternal(string oDataQueryOptions) {
            var result = await _itemRepo.QueryItems(oDataQueryOptions);
            if (result != null) {
                // Online DB is always the base list and NEVER has unsynced data.
                var saveTask = Task.Run(async () => {
                    await BatchInsertOrUpdateFromSummaryWithSaveAsync(result.Items.ToList());
                });
                await saveTask;
            }

            return result;
        }

        #endregion
    }
}
