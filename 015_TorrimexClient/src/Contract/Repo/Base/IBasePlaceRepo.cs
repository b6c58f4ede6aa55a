using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Base
{
    /// <summary>
    /// Place Interface.
    /// </summary>
    public interface IBasePlaceRepo : IBaseWebRepo, IUploadMediaRepo<PlaceDetailDto>
    {
        /// <summary>
        /// Gets a page of Places.
        /// </summary>
        /// <param name="oDataQueryOptions"></param>
        /// <returns></returns>
        Task<Model.PageResult<PlaceSummaryDto>> QueryPlaces(string oDataQueryOptions = null);

        /// <summary>
        /// Gets a page of Places.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        Task<Model.PageResult<PlaceSummaryDto>> QueryPlaces(IRestQuery<PlaceSummaryDto> query);

        /// <summary>
        /// If the query result has more pages, gets the next.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        Task<IQueryResult<PlaceSummaryDto>> QueryPlacesContinuation(IRestQuery<PlaceSummaryDto> query);

        /// <summary>
        /// Create Place.
        /// </summary>
        Task<PlaceDetailDto> CreatePlace(AddPlaceDto addPlaceDto);

        /// <summary>
        /// Update Place.
        /// </summary>
        /// <returns></returns>
        Task<PlaceDetailDto> UpdatePlace(UpdatePlaceDto updateDto);

        /// <summary>
        /// Update Place Tag.
        /// </summary>
        /// <returns></returns>
        Task<PlaceDetailDto> UpdatePlaceTag(UpdatePlaceTagDto updateDto);

        /// <summary>
        /// Update Place Geozone.
        /// </summary>
        /// <returns></returns>
        Task<PlaceDetailDto> UpdatePlaceGeoZone(UpdatePlaceGeoZoneDto updateDto);

        /// <summary>
        /// Delete Place.
        /// </summary>
        /// <param name="placeId"></param>
        /// <returns></returns>
        Task<bool> Delete(Guid placeId);

        /// <summary>
        /// Gets a Place by its Id.
        /// </summary>
        /// <param name="id"></param>
        Task<PlaceDetailDto> GetPlaceById(Guid id);

        /// <summary>
        /// Gets all the Place Ids which are deleted on or after specified timestamp.
        /// </summary>
        /// <param name="deletedOnOrAfter"></param>
        Task<List<Guid>> GetDeletedPlaces(long? deletedOnOrAfter);

        /// <summary>
        /// Adds an event record for a specified place.
        /// </summary>
        /// <param name="addDto"></param>
        /// <returns></returns>
        Task<bool> AddPlaceEventRecord(AddEventRecordDto addDto);
    }
}
