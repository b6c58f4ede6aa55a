using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.UserNotifications;
using Torrimex.Client.Model.Query;
using System;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Provides an API for <see cref="UserNotification"/> related actions
    /// </summary>
    public interface IUserNotificationRepo : IBaseWebRepo
    {
        #region User Notification
        /// <summary>
        /// Returns a paged result of <see cref="UserNotificationSummaryDto"/>, based on the OData query provided.
        /// <para/>
        /// Only user notifications for the current user are returned.
        /// </summary>
        /// <param name="oDataQueryOptions">OData query formatted <c>string</c> used to filter results</param>
        /// <returns>Paged result of <see cref="UserNotificationSummaryDto"/></returns>
        /// <example>
        /// Example of a valid querystring would be:"$filter=..." 
        /// Which filters out the all <see cref="UserNotificationSummaryDto"/>
        /// </example>
        Task<PageResult<UserNotificationSummaryDto>> QueryMyUserNotifications(string oDataQueryOptions = null);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// <para/>
        /// Only user notifications for the current user are returned.
        /// </summary>
        /// <param name="userQuery">user query</param>
        /// <returns>Paged result of <see cref="UserNotificationSummaryDto"/></returns>
        Task<PageResult<UserNotificationSummaryDto>> QueryMyUserNotifications(IRestQuery<UserNotificationSummaryDto> userQuery);

        /// <summary>
        /// Query the returned entity using a <see cref="IRestQuery{T}"/>
        /// <para/>
        /// Only user notifications for the current user are returned.
        /// </summary>
        /// <param name="query">Contains paging and filter information</param>
        /// <returns>Paged result of <see cref="UserNotificationSummaryDto"/></returns>
        Task<IQueryResult<UserNotificationSummaryDto>> QueryMyUserNotificationsContinuation(IRestQuery<UserNotificationSummaryDto> query);

        /// <summary>
        /// Add a User Notification.
        /// </summary>
        /// <param name="addUserDto">The add user notification dto.</param>
        Task<UserNotificationDetailDto> CreateUserNotification(AddUserNotificationDto addUserDto);

        /// <summary>
        /// Add a group User Notification.
        /// </summary>
        /// <param name="addUserDto">The add group user notification dto.</param>
        Task<bool> CreateGroupUserNotification(AddGroupUserNotificationDto addUserDto);

        /// <summary>
        /// Clears (deletes) a User Notification.
        /// </summary>
        /// <param name="id">Notification ID.</param>
        /// <returns>bool</returns>
        Task<bool> ClearUserNotification(Guid id);

        /// <summary>
        /// Deletes a collection of User Notifications
        /// </summary>
        /// <param name="dto">Notification ids.</param>
        /// <returns>bool</returns>
        Task<bool> ClearUserNotifications(ClearNotificationDto dto);
        #endregion
    }
}
