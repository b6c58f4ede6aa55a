using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo.Base
{
    /// <summary>
    /// Items: query, fetch, create, update, move, consume, restore and delete; shared by the
    /// online repo and the offline-backed one.
    /// </summary>
    public interface IBaseItemRepo : IBaseWebRepo
    {
        Task<PageResult<ItemSummaryDto>> QueryItems(string oDataQueryOptions = null);

        Task<PageResult<ItemSummaryDto>> QueryItems(IRestQuery<ItemSummaryDto> query);

        Task<IQueryResult<ItemSummaryDto>> QueryItemsContinuation(IRestQuery<ItemSummaryDto> query);

        Task<ItemDetailDto> GetItemDetail(Guid id);

        Task<ItemDetailDto> CreateItem(AddItemDto item);

        Task<ItemDetailDto> UpdateItem(UpdateItemDto updateItemDto);

        Task<ItemDetailDto> UpdateTag(UpdateItemTagDto updateItemTagDto);

        Task<ItemDetailDto> UpdateItemPlace(UpdateItemPlaceDto updateItemPlaceDto);

        Task<ItemDetailDto> UpdateItemPlaceExternal(UpdateItemPlaceExternalDto updateItemPlaceDto);

        Task<ItemDetailDto> UpdateItemGeoCoordinates(UpdateItemGeoCoordinatesDto updateDto);

        Task<ItemDetailDto> UpdateItemQuantity(UpdateItemQuantityDto dto);

        Task<ItemDetailDto> UpdateItemMultiplier(UpdateItemMultiplierDto dto);

        Task<ConsumeItemsResultDto> ConsumeItems(ConsumeItemsDto consumeItemsDto);

        Task<RestoreItemsResultDto> RestoreItems(RestoreItemsDto restoreItemsDto);

        Task<bool> ClearItems(ClearItemStateDto clearItemsDto);

        Task<bool> DeleteItem(Guid itemId);

        Task<List<Guid>> GetDeletedItems(long? deletedOnOrAfter);

        Task<bool> AddItemEventRecord(AddEventRecordDto addDto);
    }
}
