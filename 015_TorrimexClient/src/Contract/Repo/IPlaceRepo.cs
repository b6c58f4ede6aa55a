/*
 * Declares the client contract for places. It extends the base place, web and media-upload
 * contracts with operations on per-place SKU requirement records and on place managers. Each
 * requirement operation takes its own dto and returns the affected PlaceSkuRequiredItemDto, or a
 * list of them in bulk forms, while deletes return only a bool. Requirement records can be read as
 * a page from a raw options string, as a page from a typed IRestQuery, or through the continuation
 * form that returns IQueryResult.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Query;

#endregion

namespace Torrimex.Client.Contract.Repo
{
    public interface IPlaceRepo : IBasePlaceRepo, IBaseWebRepo, IUploadMediaRepo<PlaceDetailDto>
    {
        /// <summary>
        /// Replaced with SetPlaceSkuRequiredItem
        /// </summary>
        [Obsolete("Replaced with SetPlaceSkuRequiredItem")]
        Task<PlaceSkuRequiredItemDto> SetPlaceSkuMinMaxLevel(WritePlaceSkuRequiredItemDto dto);

        /// <summary>
        /// Takes the same dto and returns the same type as the obsolete method above, so callers
        /// can move over by changing only the method name.
        /// </summary>
        Task<PlaceSkuRequiredItemDto> SetPlaceSkuRequiredItem(WritePlaceSkuRequiredItemDto dto);
        Task<bool> DeleteSkuPlaceRequiredItem(Guid id);
        Task<IList<PlaceDetailDto>> GetPlacesWithProperty(string propertyName, string propertyValue);
        Task<List<PlaceDetailDto>> GetDetailedPlaces(GetDetailedPlacesDto dto);
        /// <summary>
        /// Setting the current count, adjusting it and setting the allowed variance each come as a
        /// single and a bulk pair; the single form returns one record and the bulk form returns a
        /// list.
        /// </summary>
        Task<PlaceSkuRequiredItemDto> SetPlaceSkuCurrentCount(SetPlaceSkuCurrentCountDto dto);

        Task<IList<PlaceSkuRequiredItemDto>>
            BulkSetPlaceSkuCurrentCount(BulkSetPlaceSkuCurrentCountDto dto);

        Task<PlaceSkuRequiredItemDto> AdjustPlaceSkuCurrentCount(AdjustPlaceSkuCurrentCountDto dto);

        Task<IList<PlaceSkuRequiredItemDto>>
            BulkAdjustPlaceSkuCurrentCount(BulkAdjustPlaceSkuCurrentCountDto dto);

        Task<PlaceSkuRequiredItemDto> SetPlaceSkuAllowedVariance(SetPlaceSkuAllowedVarianceDto dto);

        Task<IList<PlaceSkuRequiredItemDto>>
            BulkSetPlaceSkuAllowedVariance(BulkSetPlaceSkuAllowedVarianceDto dto);

        Task<bool> BulkDeletePlaceSkuRequiredItems(BulkDeletePlaceSkuRequiredItemDto dto);

        //Place Manager Routes
        Task<PageResult<PlaceManagerDto>> QueryPlaceManagers(IRestQuery<PlaceManagerDto> query);
        /// <summary>
        /// Place managers are queried only as a typed IRestQuery page, and the single and list
        /// forms of add and delete return only a bool.
        /// </summary>
        Task<bool> AddPlaceManager(AddPlaceManagerDto placeManagerDto);
        Task<bool> AddPlaceManagers(IList<AddPlaceManagerDto> placeManagerDtos);
        Task<bool> DeletePlaceManager(DeletePlaceManagerDto dto);
        Task<bool> BulkDeletePlaceManagers(IList<DeletePlaceManagerDto> dtos);
        Task<PageResult<PlaceSkuRequiredItemDto>> QueryPlaceSkuRequiredItems(string oDataQueryOptions = null);

        Task<PageResult<PlaceSkuRequiredItemDto>>
            QueryPlaceSkuRequiredItems(IRestQuery<PlaceSkuRequiredItemDto> query);

        Task<IQueryResult<PlaceSkuRequiredItemDto>>
            QueryPlaceSkuRequiredItemsContinuation(IRestQuery<PlaceSkuRequiredItemDto> query);

        Task<List<PlaceSkuRequiredItemDto>> GetRequiredItemsForPlace(Guid placeId);
    }
}
