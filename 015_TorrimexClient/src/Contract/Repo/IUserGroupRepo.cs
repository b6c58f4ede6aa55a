using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.UserGroups;
using Torrimex.Client.Model.Query;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Provides an API for <see cref="UserGroup"/> related actions
    /// </summary>
    public interface IUserGroupRepo : IBaseWebRepo
    {
        #region User Group

        /// <summary>
        /// Returns a paged result of <see cref="UserGroupSummaryDto"/>, based on the OData query provided
        /// </summary>
        /// <param name="oDataQueryOptions">OData query formatted <c>string</c> used to filter results</param>
        /// <returns>Paged result of <see cref="UserGroupSummaryDto"/></returns>
        /// <example>
        /// Example of a valid querystring would be:"$filter=..." 
        /// Which filters out the all <see cref="UserGroupSummaryDto"/>
        /// </example>
        Task<PageResult<UserGroupSummaryDto>> QueryUserGroups(string oDataQueryOptions = null);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="UserGroupSummaryDto"/></returns>
        Task<PageResult<UserGroupSummaryDto>> QueryUserGroups(IRestQuery<UserGroupSummaryDto> query);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="UserGroupSummaryDto"/></returns>
        Task<IQueryResult<UserGroupSummaryDto>> QueryUserGroupsContinuation(IRestQuery<UserGroupSummaryDto> query);

        /// <summary>
        /// Creates a user group.
        /// </summary>
        /// <param name="addDto">The add user group dto.</param>
        /// <returns>Details of the created user group</returns>
        Task<UserGroupDetailDto> CreateUserGroup(AddUserGroupDto addDto);

        /// <summary>
        /// Updates the user group with: new values and user additions/removals/refreshes (add/remove users before updating to isolate validation errors).
        /// </summary>
        /// <param name="updateDto">The update user group dto.</param>
        /// <returns>Details of the updated user group</returns>
        Task<UserGroupDetailDto> UpdateUserGroup(UpdateUserGroupDto updateDto);

        /// <summary>
        /// Delete a user group
        /// </summary>
        /// <param name="userGroupId">Id of the user group to delete</param>
        /// <returns>True if deletion was successful, false if the user group was not found</returns>
        Task<bool> DeleteUserGroup(Guid userGroupId);

        /// <summary>
        /// Gets the user group.
        /// </summary>
        /// <param name="id">The user group identifier.</param>
        /// <returns>user group requested</returns>
        Task<UserGroupDetailDto> GetUserGroupsById(Guid id);

        /// <summary>
        /// Gets the user groups for user.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns>list of user groups</returns>
        Task<IEnumerable<UserGroupDetailDto>> GetUserGroupsForUser(Guid userId);

        #endregion
    }
}
