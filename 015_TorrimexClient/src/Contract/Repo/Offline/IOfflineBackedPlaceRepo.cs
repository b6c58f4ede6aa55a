using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Places;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Offline
{
    /// <summary>
    /// Offline Place Repo.
    /// </summary>
    public interface IOfflineBackedPlaceRepo : IOfflineRepoBase<PlaceSummaryDto, PlaceDetailDto>, IBasePlaceRepo
    {
        /// <summary>
        /// Delete a Place.
        /// </summary>
        /// <param name="itemId">The Place id.</param>
        /// <param name="addToCache"></param>
        Task<bool> Delete(Guid itemId, bool addToCache = true);

        /// <summary>
        /// Create a Place.
        /// </summary>
        /// <param name="item">Place create model.</param>
        /// <param name="addToCache"></param>
        Task<PlaceDetailDto> CreatePlace(AddPlaceDto item, bool addToCache = true);

        /// <summary>
        /// Update a Place.
        /// </summary>
        /// <param name="updateDto">Place object to update.</param>
        /// <param name="addToCache"></param>
        Task<PlaceDetailDto> UpdatePlace(UpdatePlaceDto updateDto, bool addToCache = true);

        /// <summary>
        /// Update a Place Tag.
        /// </summary>
        /// <param name="updateDto">Place update tag model.</param>
        /// <param name="addToCache"></param>
        Task<PlaceDetailDto> UpdatePlaceTag(UpdatePlaceTagDto updateDto, bool addToCache = true);

        /// <summary>
        /// Update a Places GeoZone.
        /// </summary>
        /// <param name="updateDto"></param>
        /// <param name="addToCache"></param>
        Task<PlaceDetailDto> UpdatePlaceGeoZone(UpdatePlaceGeoZoneDto updateDto, bool addToCache = true);

        /// <summary>
        /// Gets a Place from a GPS coordinate.
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        Task<PlaceDetailDto> GetPlaceFromGpsPoint(double latitude, double longitude);

    }
}
