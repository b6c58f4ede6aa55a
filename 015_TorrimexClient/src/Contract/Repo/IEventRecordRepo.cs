using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Query;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Interface for repository for 
    /// CRUD operations against the Squid Web Api for event records
    /// </summary>
    /// <remarks>
    /// This interface declares all public methods for repositories.
    /// Method XML docs should be kept in sync with concrete implementation.
    /// </remarks>
    /// <see cref="EventRecordRepoOffline"/>
    /// <seealso cref="IBaseEventRecordRepo"/>
    /// <seealso cref="IBaseWebRepo"/>
    public interface IEventRecordRepo : IBaseEventRecordRepo, IBaseWebRepo
    {
        /// <summary>
        /// Gets an OData result set of 
        /// Event Records from the web api
        /// </summary>
        /// <param name="oDataQueryOptions">
        /// String containing valid Odata parameters        
        /// </param>
        /// <returns>
        /// List of EventRecord Dtos for populating drop down
        /// </returns>
        Task<PageResult<EventRecordSummaryDto>> QueryEventRecords(string oDataQueryOptions = null);

        /// <summary>
        /// Gets an OData result set of 
        /// Event Records from the web api
        /// </summary>
        /// <param name="query">
        /// Provides API request for customising Odata query parameters        
        /// </param>
        /// <returns>
        /// List of EventRecord Dtos for populating drop down
        /// </returns>
        Task<PageResult<EventRecordSummaryDto>> QueryEventRecords(IRestQuery<EventRecordSummaryDto> query);

        /// <summary>
        /// Allows another API request to follow an initial query for event records.
        /// </summary>
        /// <param name="query"></param>
        /// <returns>PageResult Dto</returns>
        Task<IQueryResult<EventRecordSummaryDto>> QueryEventRecordsContinuation(IRestQuery<EventRecordSummaryDto> query);

        /// <summary>
        /// Delete EventRecord with id
        /// </summary>
        /// <param name="id">EventRecord Id</param>
        /// <returns></returns>
        Task<bool> DeleteEventRecord(Guid id);

        /// <summary>
        /// Get Event Record Detail by it's global unique id (not database Id)
        /// </summary>
        /// <param name="id">Event Record global Unique Id</param>
        /// <returns>Event Record Detail Dto</returns>
        Task<EventRecordDetailDto> GetEventRecordById(Guid id);
    }
}
