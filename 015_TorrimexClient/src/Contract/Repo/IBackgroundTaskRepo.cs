using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.BackgroundTasks;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Read-only access to background tasks. Use the RestQuery overloads for large result sets and
    /// the continuation call to fetch further pages.
    /// </summary>
    public interface IBackgroundTaskRepo : IBaseWebRepo
    {
        /// <summary>
        /// Queries the server for a list of background tasks using an OData query string. 
        /// This method is useful when querying has already been implemented and results are already in 
        /// OData format.
        /// </summary>
        /// <param name="oDataQueryOptions"></param>
        /// <returns></returns>
        Task<PageResult<BackgroundTaskSummaryDto>> QueryBackgroundTasks(string oDataQueryOptions = null);

        /// <summary>
        /// Queries the server for a list of background tasks using a RestQuery object. 
        /// This method is useful for querying for a list of background tasks and pagesizes
        /// of results greater than 30.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        Task<PageResult<BackgroundTaskSummaryDto>> QueryBackgroundTasks(IRestQuery<BackgroundTaskSummaryDto> query);

        /// <summary>
        /// Gets a list of background tasks based on an ongoing query.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        Task<IQueryResult<BackgroundTaskSummaryDto>> QueryBackgroundTasksContinuation(IRestQuery<BackgroundTaskSummaryDto> query);

        /// <summary>
        /// Get the single background task by its guid.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<BackgroundTaskSummaryDto> GetBackgroundTaskById(Guid id);

        /// <summary>
        /// Gets a list of active background tasks that are bound to a subject. 
        /// </summary>
        /// <param name="id">Subject Id</param>
        /// <returns></returns>
        Task<List<BackgroundTaskSummaryDto>> GetPendingBackgroundTasksFor(Guid id);

        /// <summary>
        /// Gets my active background tasks.
        /// </summary>
        /// <returns></returns>
        Task<List<BackgroundTaskSummaryDto>> GetMyPendingBackgroundTasks();
    }
}
