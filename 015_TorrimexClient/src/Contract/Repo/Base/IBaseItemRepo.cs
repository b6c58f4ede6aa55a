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
        /// <summary>
        /// One page of items matching the OData options; the total count is always asked for.
        /// </summary>
        Task<PageResult<ItemSummaryDto>> QueryItems(string oDataQueryOptions = null);

        /// <summary>
        /// One page of items matching the query.
        /// </summary>
        Task<PageResult<ItemSummaryDto>> QueryItems(IRestQuery<ItemSummaryDto> query);

        /// <summary>
        /// One page of items for the query, kept with it so the next page can be asked for.
        /// </summary>
        Task<IQueryResult<ItemSummaryDto>> QueryItemsContinuation(IRestQuery<ItemSummaryDto> query);

        /// <summary>
        /// The item with the id.
        /// </summary>
        Task<ItemDetailDto> GetItemDetail(Guid id);

        /// <summary>
        /// Creates an item.
        /// </summary>
        Task<ItemDetailDto> CreateItem(AddItemDto item);

        /// <summary>
        /// Updates an item.
        /// </summary>
        Task<ItemDetailDto> UpdateItem(UpdateItemDto updateItemDto);

        /// <summary>
        /// Changes an item's tag.
        /// </summary>
        Task<ItemDetailDto> UpdateTag(UpdateItemTagDto updateItemTagDto);

        /// <summary>
        /// Moves an item to a place.
        /// </summary>
        Task<ItemDetailDto> UpdateItemPlace(UpdateItemPlaceDto updateItemPlaceDto);

        /// <summary>
        /// Moves an item to a place as of an earlier time.
        /// </summary>
        Task<ItemDetailDto> UpdateItemPlaceExternal(UpdateItemPlaceExternalDto updateItemPlaceDto);

        /// <summary>
        /// Sets an item's latitude and longitude.
        /// </summary>
        Task<ItemDetailDto> UpdateItemGeoCoordinates(UpdateItemGeoCoordinatesDto updateDto);

        /// <summary>
        /// Sets an item's quantity.
        /// </summary>
        Task<ItemDetailDto> UpdateItemQuantity(UpdateItemQuantityDto dto);

        /// <summary>
        /// Sets an item's multiplier.
        /// </summary>
        Task<ItemDetailDto> UpdateItemMultiplier(UpdateItemMultiplierDto dto);

        /// <summary>
        /// Consumes (uses up) items.
        /// </summary>
        Task<ConsumeItemsResultDto> ConsumeItems(ConsumeItemsDto consumeItemsDto);

        /// <summary>
        /// Restores deleted items.
        /// </summary>
        Task<RestoreItemsResultDto> RestoreItems(RestoreItemsDto restoreItemsDto);

        /// <summary>
        /// Clears the state of items.
        /// </summary>
        Task<bool> ClearItems(ClearItemStateDto clearItemsDto);

        /// <summary>
        /// Deletes the item; true when the server removed it.
        /// </summary>
        Task<bool> DeleteItem(Guid itemId);

        /// <summary>
        /// The ids of the items deleted since the time (null: all of them).
        /// </summary>
        Task<List<Guid>> GetDeletedItems(long? deletedOnOrAfter);

        /// <summary>
        /// Adds an event record to the item.
        /// </summary>
        Task<bool> AddItemEventRecord(AddEventRecordDto addDto);
    }
}
