using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.Collections;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Offline
{

    /// <summary>
    /// Offline Backed Collection Repository.
    /// </summary>
    public interface IOfflineBackedCollectionRepo : IOfflineRepoBase<CollectionSummaryDto, CollectionDetailDto>, IBaseCollectionRepo
    {
        /// <summary>
        /// Delete a Collection.
        /// </summary>
        /// <param name="itemId">The id of the Collection.</param>
        Task<bool> Delete(Guid itemId, bool addToCache = true);

        /// <summary>
        /// Add an collection.
        /// </summary>
        /// <param name="item">Collection object to add.</param>
        Task<CollectionDetailDto> CreateCollection(AddCollectionDto item, bool addToCache = true);

        /// <summary>
        /// Update a collection.
        /// </summary>
        /// <param name="updateDto">Collection object to update.</param>
        Task<CollectionDetailDto> UpdateCollection(UpdateCollectionDto updateDto, bool addToCache = true);

        /// <summary>
        /// Complete a Collection.
        /// </summary>
        /// <param name="updateDto"></param>
        Task<CollectionDetailDto> CompleteCollection(CompleteCollectionDto updateDto, bool addToCache = true);

    }
}
