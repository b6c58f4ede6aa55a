using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Dto.Items;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo.Offline
{
    /// <summary>
    /// Offline Backed Event Record Repository.
    /// </summary>
    public interface IOfflineBackedEventRecordRepo : IOfflineRepoBase<EventTypeSummaryDto, EventTypeDetailDto>, IBaseEventRecordRepo
    {
        /// <summary>
        /// Creates an Event Type
        /// </summary>
        /// <param name="addDto"></param>
        /// <returns></returns>
        Task<EventTypeDetailDto> CreateEventType(AddEventTypeDto addDto, bool addToCache = true);

        /// <summary>
        /// Updates an Event Type.
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        Task<EventTypeDetailDto> UpdateEventType(UpdateEventTypeDto dto, bool addToCache = true);

        /// <summary>
        /// Deletes an Event Type.
        /// </summary>
        /// <returns>A boolean indicating if event type has been deleted.</returns>
        Task<bool> DeleteEventType(Guid id, bool addToCache = true);

    }
}
