using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Query;


namespace Torrimex.Client.Contract.Repo.Base
{
    /// <summary>
    /// Provides an API for <see cref="Collection"/> related actions
    /// </summary>
    public interface IBaseCollectionRepo : IBaseWebRepo
    {
        #region Collection Actions

        /// <summary>
        /// Returns a paged result of <see cref="CollectionSummaryDto"/>, based on the OData query provided
        /// </summary>
        /// <param name="oDataQueryOptions">OData query formatted <c>string</c> used to filter results</param>
        /// <returns>Paged result of <see cref="CollectionSummaryDto"/></returns>
        /// <example>
        /// Example of a valid querystring would be:"$filter=..." 
        /// Which filters out the all <see cref="CollectionSummaryDto"/>
        /// </example>
        Task<PageResult<CollectionSummaryDto>> QueryCollections(string oDataQueryOptions = null);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="CollectionSummaryDto"/></returns>
        Task<PageResult<CollectionSummaryDto>> QueryCollections(IRestQuery<CollectionSummaryDto> query);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="CollectionSummaryDto"/></returns>
        Task<IQueryResult<CollectionSummaryDto>> QueryCollectionsContinuation(IRestQuery<CollectionSummaryDto> query);

        /// <summary>
        /// Returns a paged result of <see cref="CollectionDetailDto"/>, based on the OData query provided
        /// </summary>
        /// <param name="oDataQueryOptions">OData query formatted <c>string</c> used to filter results</param>
        /// <returns>Paged result of <see cref="CollectionDetailDto"/></returns>
        /// <example>
        /// Example of a valid querystring would be:"$filter=..." 
        /// Which filters out the all <see cref="CollectionDetailDto"/>
        /// </example>
        [System.Obsolete("Do not use, will be removed in future release")] 
        Task<PageResult<CollectionDetailDto>> QueryDetailCollections(string oDataQueryOptions = null);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="CollectionDetailDto"/></returns>
        [System.Obsolete("Do not use, will be removed in future release")]
        Task<PageResult<CollectionDetailDto>> QueryDetailCollections(IRestQuery<CollectionDetailDto> query);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="CollectionDetailDto"/></returns>
        [System.Obsolete("Do not use, will be removed in future release")]
        Task<IQueryResult<CollectionDetailDto>> QueryDetailCollectionsContinuation(IRestQuery<CollectionDetailDto> query);

        /// <summary>
        /// Creates a collection.
        /// </summary>
        /// <param name="addDto">The add collection dto.</param>
        /// <returns>Created collection</returns>
        Task<CollectionDetailDto> CreateCollection(AddCollectionDto addDto);

        /// <summary>
        /// Updates the collection.
        /// <para/>
        /// Property values are stored in JSON format to optimise the storage of arbitrary values. Deserialise the value to a <see cref="PortalItemValue"/> to validate and test values.
        /// </summary>
        /// <param name="updateDto">The update collection dto.</param>
        /// <returns>Updated collection</returns>
        Task<CollectionDetailDto> UpdateCollection(UpdateCollectionDto updateDto);

        /// <summary>
        /// Mark a collection as complete and adds all specified assets and property values. 
        /// <para/>
        /// Remote rules will execute adding assets to a snapshot and updating free text field to pass and fail.
        /// </summary>
        /// <param name="dto">Complete collection dto.</param>
        /// <returns>Updated collection.</returns>
        Task<CollectionDetailDto> CompleteCollection(CompleteCollectionDto dto);

        /// <summary>
        /// Deletes a collection with the specified identifier.
        /// </summary>
        /// <param name="id">The collection identifier.</param>
        /// <returns>bool</returns>
        Task<bool> Delete(System.Guid id);

        /// <summary>
        /// Gets a collection by its unique identifier.
        /// </summary>
        /// <param name="id">unique identifier of the collection.</param>
        /// <returns>The collection</returns>
        Task<CollectionDetailDto> GetCollectionById(System.Guid id);

        /// <summary>
        /// Gets the collections with specific property.
        /// </summary>
        /// <param name="dto">The collections with property dto.</param>
        /// <returns>Collection requested</returns>
        Task<IList<CollectionDetailDto>> GetCollectionsWithProperty(GetCollectionWithPropertyDto dto);

        /// <summary>
        /// Gets the con note for the collection and saves it to the provided file path.
        /// </summary>
        /// <param name="id">The collection identifier.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="fileName">Optional and now obsolete - where able name will be provided by the server.</param>
        /// <returns>bool</returns>
        Task<bool> GetCollectionConNote(System.Guid id, string filePath, string fileName = "");

        /// <summary>
        /// Gets a collection of all collection ids which have been deleted on or after a certain date.
        /// </summary>
        /// <param name="deletedOnOrAfter">The starting point to a time period when deletions took place.</param>
        /// <returns>An enumerable list of objects which have been marked as deleted during the specified time period.</returns>
        Task<List<System.Guid>> GetDeletedCollections(long? deletedOnOrAfter);

        /// <summary>
        /// Gets the detailed entities collections.
        /// </summary>
        /// <param name="dto">The collections for entities dto.</param>
        /// <returns>List of collections</returns>
        Task<List<CollectionDetailDto>> GetEntitiesDetailedCollections(GetEntitiesCollectionsDto dto);

        /// <summary>
        /// Gets is a bulk  Collection fetch method which will return a number of objects from the requested identifiers. 
        /// Any unknown request objects which are requested, will not be included in the returned list. 
        /// If no object is found for all unknown (bad request) ids, then an empty list is returned.
        /// </summary>
        /// <param name="dto">The request object.</param>
        /// <returns>List of collections</returns>
        Task<List<CollectionDetailDto>> GetDetailedCollections(GetDetailedCollectionsDto dto);


        /// <summary>
        /// Gets the collections with specific property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyValue">The property value.</param>
        /// <param name="mappedPropertyName">Name of the mapped property.</param>
        /// <returns>collections requested</returns>
        Task<IList<CollectionDetailDto>> GetCollectionsWithProperty(string propertyName, string propertyValue, string mappedPropertyName = null);
        #endregion

        #region Event records

        /// <summary>
        /// Creates an event record on the entity specified. Useful for logging events from the Embedded Agent - e.g authentications from barcode label 
        /// </summary>
        /// <param name="addDto">The add event record dto</param>
        /// <returns>bool</returns>
        Task<bool> AddCollectionEventRecord(AddEventRecordDto addDto);

        #endregion
    }
}
