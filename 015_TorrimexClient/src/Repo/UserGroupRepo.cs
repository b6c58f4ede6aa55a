/*
 * Wraps the user group endpoints of the service named by UserGroupUri.ServiceName. Each method
 * builds a relative URI from UserGroupUri and hands it, with any DTO body, to the inherited Get,
 * Post or Delete helpers, then returns their result. The IRestQuery overloads convert the query
 * with AsRestQuery and reuse the string-based QueryUserGroups, which adds a $count option before
 * sending the request. The two Handle overrides throw UserGroupRepoException, built either from
 * parsed server messages or from the raw response text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.UserGroups;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class UserGroupRepo : WebRepo, IUserGroupRepo, IBaseWebRepo
    {
        /// <summary>
        /// Each repo instance creates its own SimpleHttpTransferer from the connectivity service
        /// and handler factory, and passes the user group service name to the base constructor.
        /// </summary>
        public UserGroupRepo(IAuthenticationRepo authenticationRepo,
                             ITorrimexOnlineConnectivityService onlineConnectivityService,
                             IHttpClientHandlerFactory httpClientHandlerFactory,
                             IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
                             IServerLocationService serverLocationService,
                             ISerialiserService serialiser)
            : base(authenticationRepo,
                   onlineConnectivityService,
                   new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory),
                   transferAuthorisedConfig,
                   serverLocationService,
                   serialiser,
                   UserGroupUri.ServiceName) { }


        public async Task<UserGroupDetailDto> CreateUserGroup(AddUserGroupDto addDto)
        {
            var uri = UserGroupUri.CreateUserGroup;

            return await Post<UserGroupDetailDto>(addDto, uri);
        }

        public async Task<bool> DeleteUserGroup(Guid userGroupId)
        {
            var uri = UserGroupUri.DeleteUserGroup(userGroupId);

            return await Delete(uri);
        }

        public async Task<UserGroupDetailDto> GetUserGroupsById(Guid id)
        {
            var uri = UserGroupUri.GetUserGroupById(id);

            return await Get<UserGroupDetailDto>(uri);
        }

        public async Task<IEnumerable<UserGroupDetailDto>> GetUserGroupsForUser(Guid userId)
        {
            var uri = UserGroupUri.GetUserGroupsForUser(userId);

            return await Get<IEnumerable<UserGroupDetailDto>>(uri);
        }

        /// <summary>
        /// The caller's OData options are appended to the base URI, with '?' inserted only when the
        /// options don't already start with one. $count=true is then added unless '$count' appears
        /// anywhere in the URI. For example, options "$top=10" give base +
        /// "?$top=10&amp;$count=true". Null or empty options give base + "?$count=true" when the
        /// base has no '?'. Options containing "$count=false" are left as they are.
        /// </summary>
        public async Task<PageResult<UserGroupSummaryDto>> QueryUserGroups(string oDataQueryOptions = null)
        { 
            var uri = UserGroupUri.GetUserGroups;

            if (!String.IsNullOrEmpty(oDataQueryOptions))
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

            return await Get<PageResult<UserGroupSummaryDto>>(uri);
        }

        public async Task<PageResult<UserGroupSummaryDto>> QueryUserGroups(IRestQuery<UserGroupSummaryDto> query)
        {
            return await QueryUserGroups(query.AsRestQuery());
        }

        /// <summary>
        /// Runs the same counted query, then passes the original query to AsQueryResult along with
        /// the page.
        /// </summary>
        public async Task<IQueryResult<UserGroupSummaryDto>> QueryUserGroupsContinuation(IRestQuery<UserGroupSummaryDto> query)
        {
            PageResult<UserGroupSummaryDto> page = await QueryUserGroups(query.AsRestQuery());

            return page.AsQueryResult(query);
        }


        /// <summary>
        /// Sent as a POST to a fixed URI with no id in the path, the same as creation.
        /// </summary>
        public async Task<UserGroupDetailDto> UpdateUserGroup(UpdateUserGroupDto updateDto)
        {
            var uri = UserGroupUri.UpdateUserGroup;

            return await Post<UserGroupDetailDto>(updateDto, uri);
        }

        /// <summary>
        /// This method is not async, so the exception is thrown directly from the call instead of
        /// being stored in a returned task.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            throw new UserGroupRepoException(serverMessages, statusCode, url, payload);
        }

        public override async Task Handle(System.Net.Http.HttpResponseMessage response, string url, string payload)
        {
            // The body is read first so that url, payload and response text can be joined with "
            // -- " in the exception message.
            var responseMessage = await GetResponseString(response);

            throw new UserGroupRepoException($"{url} -- {payload} -- {responseMessage}");
        }
    }
}
