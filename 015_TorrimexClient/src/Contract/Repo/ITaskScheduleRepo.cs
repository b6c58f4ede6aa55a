using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.TaskSchedules;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Provides an API for <see cref="TaskSchedule" /> related actions
    /// </summary>
    public interface ITaskScheduleRepo : IBaseWebRepo
    {
        /// <summary>
        /// Returns a paged result of <see cref="TaskScheduleSummaryDto"/>, based on the OData query provided
        /// </summary>
        /// <param name="oDataQueryOptions">OData query formatted <c>string</c> used to filter results</param>
        /// <returns>Paged result of <see cref="TaskScheduleSummaryDto"/></returns>
        /// <example>
        /// Example of a valid querystring would be:"$filter=..." 
        /// Which filters out the all <see cref="TaskScheduleSummaryDto"/>
        /// </example>
        Task<PageResult<TaskScheduleSummaryDto>> QueryTaskSchedules(string oDataQueryOptions = null);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="TaskScheduleSummaryDto"/></returns>
        Task<PageResult<TaskScheduleSummaryDto>> QueryTaskSchedules(IRestQuery<TaskScheduleSummaryDto> query);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="TaskScheduleSummaryDto"/></returns>
        Task<IQueryResult<TaskScheduleSummaryDto>> QueryTaskSchedulesContinuation(IRestQuery<TaskScheduleSummaryDto> query);
        
        /// <summary>
        /// Creates a task schedule and any tasks that are due.
        /// </summary>
        /// <param name="dto">The task schedule dto.</param>
        /// <returns>Created task schedule</returns>
        Task<TaskScheduleDetailDto> Create(AddTaskScheduleDto dto);

        /// <summary>
        /// Gets a task schedule by its unique identifier.
        /// </summary>
        /// <param name="id">unique identifier of the task schedule.</param>
        /// <returns>Task schedule</returns>
        Task<TaskScheduleDetailDto> GetTaskSchedule(Guid id);
        
        /// <summary>
        /// Updates the specified task schedule.
        /// </summary>
        /// <param name="updateDto">The update task schedule dto.</param>
        /// <returns><see cref="TaskScheduleDetailDto"/></returns>
        Task<TaskScheduleDetailDto> Update(UpdateTaskScheduleDto updateDto);

        /// <summary>
        /// Gets the count of open task schedules assigned to the current user.
        /// </summary>
        /// <returns>Count of open task schedules</returns>
        Task<int> GetMyOpenTaskScheduleCount();
        
        /// <summary>
        /// Returns a paged result of <see cref="TaskScheduleSummaryDto"/>, based on the OData query provided.
        /// Filtered for tasks assigned to the current user only.
        /// </summary>
        /// <param name="oDataQueryOptions">OData query formatted <c>string</c> used to filter results</param>
        /// <returns>Paged result of <see cref="TaskScheduleSummaryDto"/></returns>
        /// <example>
        /// Example of a valid querystring would be:"$filter=..." 
        /// Which filters out the all <see cref="TaskScheduleSummaryDto"/>
        /// </example>
        Task<PageResult<TaskScheduleSummaryDto>> QueryMyTaskSchedules(string oDataQueryOptions = null);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// Filtered for tasks assigned to the current user only.
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="TaskScheduleSummaryDto"/></returns>
        Task<PageResult<TaskScheduleSummaryDto>> QueryMyTaskSchedules(IRestQuery<TaskScheduleSummaryDto> query);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/> 
        /// Filtered for tasks assigned to the current user only.
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="TaskScheduleSummaryDto"/></returns>
        Task<IQueryResult<TaskScheduleSummaryDto>> QueryMyTaskSchedulesContinuation(IRestQuery<TaskScheduleSummaryDto> query);

        /// <summary>
        /// Deletes the task schedule with the specified identifier.
        /// </summary>
        /// <param name="id">The task schedule identifier.</param>
        /// <returns>True if deleted successfully</returns>
        Task<bool> Delete(Guid id);

        /// <summary>
        /// Gets a collection of all task schedule ids which have been deleted on or after a certain date.
        /// </summary>
        /// <param name="deletedOnOrAfter">The starting point to a time period when deletions took place.</param>
        /// <returns>An enumerable list of objects which have been marked as deleted during the specified time period.</returns>
        Task<List<Guid>> GetDeletedTaskSchedules(long? deletedOnOrAfter);

        /// <summary>
        /// Starts a task schedule
        /// </summary>
        /// <param name="dto">The dto to update the task schedule</param>
        /// <returns>The updated task schedule</returns>
        Task<TaskScheduleDetailDto> StartSchedule(StartTaskScheduleDto dto);

        /// <summary>
        /// Ends a task schedule
        /// </summary>
        /// <param name="dto">The dto to update the task schedule</param>
        /// <returns>The updated task schedule</returns>
        Task<TaskScheduleDetailDto> EndSchedule(EndTaskScheduleDto dto);
        
        /// <summary>
        /// Cancels a task schedule
        /// </summary>
        /// <param name="dto">The dto to update the task schedule</param>
        /// <returns>The updated task schedule</returns>
        Task<TaskScheduleDetailDto> CancelSchedule(CancelTaskScheduleDto dto);
    }
}
