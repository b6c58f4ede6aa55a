using System;
using System.Threading.Tasks;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Tasks;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Provides an API for <see cref="TaskActionType"/> related actions
    /// </summary>
    public interface ITaskActionTypeRepo
    {
        /// <summary>
        /// Returns a paged result of <see cref="TaskActionTypeSummaryDto"/>, based on the OData query provided
        /// </summary>
        /// <param name="oDataQueryOptions">OData query formatted <c>string</c> used to filter results</param>
        /// <returns>Paged result of <see cref="TaskActionTypeSummaryDto"/></returns>
        /// <example>
        /// Example of a valid querystring would be:"$filter=..." 
        /// Which filters out the all <see cref="TaskActionTypeSummaryDto"/>
        /// </example>
        Task<PageResult<TaskActionTypeSummaryDto>> QueryTaskActionTypes(string oDataQueryOptions = null);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="TaskActionTypeSummaryDto"/></returns>
        Task<PageResult<TaskActionTypeSummaryDto>> QueryTaskActionTypes(IRestQuery<TaskActionTypeSummaryDto> query);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="TaskActionTypeSummaryDto"/></returns>
        Task<IQueryResult<TaskActionTypeSummaryDto>> QueryTaskActionTypesContinuation(IRestQuery<TaskActionTypeSummaryDto> query);

        /// <summary>
        /// Query an individual task action type
        /// </summary>
        /// <param name="id">Task action type identifier</param>
        /// <returns><see cref="TaskActionTypeSummaryDto"/></returns>
        Task<TaskActionTypeSummaryDto> GetDetail(Guid id);

        /// <summary>
        /// Creates a new task action type
        /// </summary>
        /// <param name="dto">The new values</param>
        /// <returns><see cref="TaskActionTypeSummaryDto"/></returns>
        Task<TaskActionTypeSummaryDto> CreateTaskActionType(AddTaskActionTypeDto dto);

        /// <summary>
        /// Updates a new task action type
        /// </summary>
        /// <param name="dto">The new values</param>
        /// <returns><see cref="TaskActionTypeSummaryDto"/></returns>
        Task<TaskActionTypeSummaryDto> UpdateTaskActionType(UpdateTaskActionTypeDto dto);
        /// <summary>
        /// Gets the system task action type for the provided type identifier
        /// </summary>
        /// <returns><see cref="TaskActionTypeSummaryDto"/></returns>
        Task<TaskActionTypeSummaryDto> GetSystemTaskActionType(SystemTaskActionType serviceType);

        /// <summary>
        /// Delete a single task action type
        /// </summary>
        /// <returns>True if successfully deleted</returns>
        Task<bool> Delete(Guid id);
    }
}
