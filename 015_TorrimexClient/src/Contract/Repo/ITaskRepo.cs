using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Tasks;
using Torrimex.Client.Model.Query;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Provides an API for <see cref="Task" /> related actions
    /// </summary>
    public interface ITaskRepo : IBaseWebRepo, IUploadMediaRepo<TaskDetailDto>
    {
        /// <summary>
        /// Returns a paged result of <see cref="TaskSummaryDto"/>, based on the OData query provided
        /// </summary>
        /// <param name="oDataQueryOptions">OData query formatted <c>string</c> used to filter results</param>
        /// <returns>Paged result of <see cref="TaskSummaryDto"/></returns>
        /// <example>
        /// Example of a valid querystring would be:"$filter=..." 
        /// Which filters out the all <see cref="TaskSummaryDto"/>
        /// </example>
        Task<PageResult<TaskSummaryDto>> QueryTasks(string oDataQueryOptions = null);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="TaskSummaryDto"/></returns>
        Task<PageResult<TaskSummaryDto>> QueryTasks(IRestQuery<TaskSummaryDto> query);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="TaskSummaryDto"/></returns>
        Task<IQueryResult<TaskSummaryDto>> QueryTasksContinuation(IRestQuery<TaskSummaryDto> query);

        /// <summary>
        /// Creates a task
        /// </summary>
        /// <param name="dto">The task dto</param>
        /// <returns>The created task</returns>
        /// <exception cref="MissingEntityException">Thrown if the required entities to create a task are not found</exception>
        Task<TaskDetailDto> Create(AddTaskDto dto);
  
        /// <summary>
        /// Gets a task by its unique identifier
        /// </summary>
        /// <param name="id">unique identifier of the task</param>
        /// <returns>Task</returns>
        /// <exception cref="MissingEntityException">Thrown if the Task is not found</exception>
        Task<TaskDetailDto> GetTask(Guid id);

        /// <summary>
        /// Updates the specified task.
        /// </summary>
        /// <param name="updateDto">The update task dto.</param>
        /// <returns>An updated <see cref="TaskDetailDto"/></returns>
        /// <exception cref="MissingEntityException">Thrown if the Template is not found</exception>
        /// <exception cref="MissingEntityException">Thrown if the Property is not found</exception>
        /// <exception cref="ArgumentException">Thrown if the property values are not valid</exception>
        Task<TaskDetailDto> Update(UpdateTaskDto updateDto);

        /// <summary>
        /// Updates the task status.
        /// </summary>
        /// <param name="updateDto">The update task status dto.</param>
        /// <exception cref="MissingEntityException">Thrown if the task is not found</exception>
        Task<TaskDetailDto> UpdateTaskStatus(UpdateTaskStatusDto updateDto);

        /// <summary>
        /// Updates the task action status.
        /// </summary>
        /// <param name="updateDto">The update task action status dto.</param>
        /// <exception cref="MissingEntityException">Thrown if the task or task definition is not found</exception>
        /// <exception cref="MissingEntityException">Thrown if the task definition is not found</exception>
        /// <exception cref="ArgumentException">Thrown if the property values are not valid</exception>
        Task<TaskDetailDto> UpdateTaskActionStatus(UpdateTaskActionStatusDto updateDto);

        /// <summary>
        /// Gets the count of open tasks assigned to the current user.
        /// </summary>
        /// <returns>Count of open tasks</returns>
        Task<int> GetMyOpenTaskCount();

        /// <summary>
        /// Returns a paged result of <see cref="TaskSummaryDto"/>, based on the OData query provided.
        /// Filtered for tasks assigned to the current user only.
        /// </summary>
        /// <param name="oDataQueryOptions">OData query formatted <c>string</c> used to filter results</param>
        /// <returns>Paged result of <see cref="TaskSummaryDto"/></returns>
        /// <example>
        /// Example of a valid querystring would be:"$filter=..." 
        /// Which filters out the all <see cref="TaskSummaryDto"/>
        /// </example>
        Task<PageResult<TaskSummaryDto>> QueryMyTasks(string oDataQueryOptions = null);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// Filtered for tasks assigned to the current user only.
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="TaskSummaryDto"/></returns>
        Task<PageResult<TaskSummaryDto>> QueryMyTasks(IRestQuery<TaskSummaryDto> query);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/> 
        /// Filtered for tasks assigned to the current user only.
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="TaskSummaryDto"/></returns>
        Task<IQueryResult<TaskSummaryDto>> QueryMyTasksContinuation(IRestQuery<TaskSummaryDto> query);

        /// <summary>
        /// Deletes a task with the specified identifier.
        /// </summary>
        /// <param name="id">The task identifier.</param>
        Task<bool> DeleteTask(Guid id);

        /// <summary>
        /// Starts a task
        /// </summary>
        /// <param name="updateDto">The dto to update the task</param>
        /// <returns>The updated task</returns>
        Task<TaskDetailDto> StartTask(StartTaskDto updateDto);

        /// <summary>
        /// Ends a task
        /// </summary>
        /// <param name="updateDto">The dto to update the task</param>
        /// <returns>The updated task</returns>
        Task<TaskDetailDto> EndTask(EndTaskDto updateDto);
        
        /// <summary>
        /// Cancels a task
        /// </summary>
        /// <param name="updateDto">The dto to update the task</param>
        /// <returns>The updated task</returns>
        Task<TaskDetailDto> CancelTask(CancelTaskDto updateDto);
    }
}
