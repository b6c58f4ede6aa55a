/*
 * Wraps the notification endpoints of the service named by UserNotificationUri.ServiceName. It
 * covers reading the current user's notifications as counted pages, creating single or group
 * notifications, and clearing one or several. Each method builds a relative URI from
 * UserNotificationUri and delegates to the inherited Get or Post helpers. The IRestQuery overloads
 * convert the query with AsRestQuery and reuse the string version. The two Handle overrides throw
 * UserNotificationRepoException, built either from parsed server messages or from the raw response
 * text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Net.Http;

using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.UserNotifications;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Exceptions;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class UserNotificationRepo : WebRepo, IUserNotificationRepo, IBaseWebRepo
    {
        /// <summary>
        /// A dedicated SimpleHttpTransferer is created for this repo from the connectivity service
        /// and handler factory.
        /// </summary>
        public UserNotificationRepo(IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser)
            : base(authenticationRepo,
                onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory),
                transferAuthorisedConfig, serverLocationService, serialiser, UserNotificationUri.ServiceName)
        { }

        #region User Notification Retrieval

        /// <summary>
        /// A '?' is added unless the options already start with one. Then '&amp;$count=true' or
        /// '?$count=true' is appended when '$count' is absent, chosen by whether the URI already
        /// holds a '?'. For example, options "?$skip=20" give base + "?$skip=20&amp;$count=true",
        /// and null options give base + "?$count=true" when the base has no '?'.
        /// </summary>
        public async Task<PageResult<UserNotificationSummaryDto>> QueryMyUserNotifications(string oDataQueryOptions = null)
        {
            var uri = UserNotificationUri.GetMyNotifications;

            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                uri = (oDataQueryOptions[0] != '?') ? uri + "?" : uri;
                uri += oDataQueryOptions;
            }

            if (!uri.Contains("$count"))
            {
                if (uri.Contains("?"))
                    uri += "&$count=true";
                else
                    uri += "?$count=true";
            }

            return await Get<PageResult<UserNotificationSummaryDto>>(uri);
        }

        public async Task<PageResult<UserNotificationSummaryDto>> QueryMyUserNotifications(IRestQuery<UserNotificationSummaryDto> userQuery)
        {
            var page = await QueryMyUserNotifications(userQuery.AsRestQuery());

            return page;
        }

        /// <summary>
        /// Returns the page through AsQueryResult, which also receives the original query.
        /// </summary>
        public async Task<IQueryResult<UserNotificationSummaryDto>> QueryMyUserNotificationsContinuation(IRestQuery<UserNotificationSummaryDto> query)
        {
            PageResult<UserNotificationSummaryDto> page = await QueryMyUserNotifications(query.AsRestQuery());

            return page.AsQueryResult(query);
        }

        #endregion

        #region Create/Edit User Notifications

        public async Task<UserNotificationDetailDto> CreateUserNotification(
            AddUserNotificationDto addUserDto)
        {
            var notifyUri = UserNotificationUri.CreateNotification;

            return await Post<UserNotificationDetailDto>(addUserDto, notifyUri);
        }

        /// <summary>
        /// Uses the non-generic Post, which yields a bool instead of a deserialised DTO.
        /// </summary>
        public async Task<bool> CreateGroupUserNotification(
            AddGroupUserNotificationDto addUserDto)
        {
            var notifyUri = UserNotificationUri.NotifyGroup;

            return await Post(addUserDto, notifyUri);
        }

        #region Clear Notifications


        /// <summary>
        /// Clearing one notification is a GET on a URI built from its id, with the response read as
        /// a bool.
        /// </summary>
        public async Task<bool> ClearUserNotification(Guid id)
        {
            var notifyUri = UserNotificationUri.ClearNotification(id);

            return await Get<bool>(notifyUri);
        }

        /// <summary>
        /// Several notifications are cleared in one POST whose body is the ClearNotificationDto.
        /// </summary>
        public async Task<bool> ClearUserNotifications(ClearNotificationDto dto)
        {
            var notifyUri = UserNotificationUri.ClearNotifications;

            return await Post(dto, notifyUri);
        }

        #endregion

        #endregion

        /// <summary>
        /// This handler is expression-bodied and not async, so the exception escapes the call
        /// itself instead of a returned task.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
            => throw new UserNotificationRepoException(serverMessages, statusCode, url, payload);

        public override async Task Handle(HttpResponseMessage response, string url, string payload)
        {
            // The response text is awaited before throwing so it can be included with url and
            // payload in the exception message.
            var responseMessage = await GetResponseString(response);
            throw new UserNotificationRepoException($"{url} -- {payload} -- {responseMessage}");
        }
    }
}
