using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Items;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Offline
{

    /// <summary>
    /// Offline Backed Item Repository.
    /// </summary>
    public interface IOfflineBackedItemRepo : IOfflineRepoBase<ItemSummaryDto, ItemDetailDto>, 
        IBaseItemRepo, IUploadMediaRepo<ItemDetailDto>
    {

        /// <summary>
        /// Delete an Item.
        /// </summary>
        /// <param name="itemId">The id of the Item.</param>
        Task<bool> DeleteItem(Guid itemId, bool addToCache = true);

        /// <summary>
        /// Add an item.
        /// </summary>
        /// <param name="item">Item object to add.</param>
        Task<ItemDetailDto> CreateItem(AddItemDto item, bool addToCache = true);

        /// <summary>
        /// Update an item.
        /// </summary>
        /// <param name="updateItemDto">Item object to update.</param>
        Task<ItemDetailDto> UpdateItem(UpdateItemDto updateItemDto, bool addToCache = true);

        /// <summary>
        /// Update an item tag.
        /// </summary>
        /// <param name="updateItemTagDto">Update item tag data transfer object.</param>
        Task<ItemDetailDto> UpdateTag(UpdateItemTagDto updateItemTagDto, bool addToCache = true);

        /// <summary>
        /// Update an item place from a scan or another app module.
        /// </summary>
        /// <param name="updateItemPlaceDto"></param>
        /// <returns></returns>
        Task<ItemDetailDto> UpdateItemPlace(UpdateItemPlaceDto updateItemPlaceDto, bool addToCache = true);

        /// <summary>
        /// Updates the Place of an Item from past.
        /// </summary>
        /// <param name="updateItemPlaceDto"></param>
        Task<ItemDetailDto> UpdateItemPlaceFromPast(UpdateItemPlaceExternalDto updateItemPlaceDto, bool addToCache = true);

        /// <summary>
        /// Updates the manual GPS Coordinates of an Item.
        /// </summary>
        /// <param name="updateDto"></param>
        Task<ItemDetailDto> UpdateItemGeoCoordinates(UpdateItemGeoCoordinatesDto updateDto, bool addToCache = true);

        /// <summary>
        /// Consume Items from a Scan.
        /// </summary>
        /// <param name="consumeItemsDto"></param>
        Task<ConsumeItemsResultDto> ConsumeItems(ConsumeItemsDto consumeItemsDto, bool addToCache = true);

    }
}
