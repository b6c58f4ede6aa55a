using System;
using System.Threading.Tasks;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo.Base
{
    /// <summary>
    /// Provides an API for event type actions. As in the other repos, each query comes in three
    /// forms: an OData string that defaults to null, an IRestQuery overload that returns a single
    /// PageResult, and a continuation form that returns an IQueryResult. This interface only
    /// manages event types. Event records themselves are added per entity, for example through
    /// AddCollectionEventRecord on IBaseCollectionRepo.
    /// </summary>
    public interface IBaseEventRecordRepo : IBaseWebRepo
    {
        #region EventTypes

        /// <summary>
        /// Gets a paged list of event types based on the provided oDataQueryOptions.
        /// </summary>
        /// <param name="oDataQueryOptions">OData query options string.</param>
        /// <returns>Paged result of <see cref="EventTypeSummaryDto"/>.</returns>
        Task<PageResult<EventTypeSummaryDto>> QueryEventTypes(string oDataQueryOptions = null);

        /// <summary>
        ///     Gets a paged list of event types based on the provided <see cref="IRestQuery{EventTypeSummaryDto}"/>
        /// </summary>
        /// <param name="query">ODate user query object.</param>
        /// <returns>Paged result of <see cref="EventTypeSummaryDto"/>.</returns>
        Task<PageResult<EventTypeSummaryDto>> QueryEventTypes(IRestQuery<EventTypeSummaryDto> query);

        /// <summary>
        /// Gets an iterable result of event types based on the provided <see cref="IRestQuery{EventTypeSummaryDto}"/>
        /// </summary>
        /// <param name="query">ODate user query object.</param>
        /// <returns>Paged result of <see cref="EventTypeSummaryDto"/>.</returns>
        Task<IQueryResult<EventTypeSummaryDto>> QueryEventTypesContinuation(IRestQuery<EventTypeSummaryDto> query);

        /// <summary>
        /// Gets the event type linked to the provided Id.
        /// </summary>
        /// <param name="id">Id of an event type.</param>
        /// <returns><see cref="EventTypeDetailDto"/> for the provided Id.</returns>
        Task<EventTypeDetailDto> GetEventTypeById(Guid id);

        /// <summary>
        /// Creates a new event type.
        /// </summary>
        /// <param name="addDto">Event type dto for the entity to create.</param>
        /// <returns><see cref="EventTypeDetailDto"/> for the new event type.</returns>
        Task<EventTypeDetailDto> CreateEventType(AddEventTypeDto addDto);

        /// <summary>
        /// Updates an existing event type.
        /// </summary>
        /// <param name="dto">Event type dto with updated values.</param>
        /// <returns>Update <see cref="EventTypeDetailDto"/>.</returns>
        Task<EventTypeDetailDto> UpdateEventType(UpdateEventTypeDto dto);

        /// <summary>
        /// Deletes the event type linked to the provided Id.
        /// </summary>
        /// <param name="id">Id of the event type to delete.</param>
        /// <returns><c>True</c> if deleted.</returns>
        Task<bool> DeleteEventType(Guid id);
        #endregion
    }
}
