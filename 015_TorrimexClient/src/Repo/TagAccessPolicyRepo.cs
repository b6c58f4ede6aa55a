/*
 * Client-side access to tag access policies on a remote service: each public method builds a
 * relative URL from TagAccessUri, sends it through the inherited WebRepo Get, Post or Delete
 * helpers, and returns the deserialised DTO or a success flag. The typed query overloads pass
 * through the string overload, which makes sure every list request carries a $count parameter.
 * Error responses come back through the two Handle overrides, and both of them turn the failure
 * into a TagAccessPolicyRepoException.
 */
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.TagAccess;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Client.Model.RelativeUri;
using Melvetor.Squid.Contract.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torrimex.Client.Repo
{
    public class TagAccessPolicyRepo : WebRepo, ITagAccessPolicyRepo
    {
        /// <summary>
        /// Each instance creates its own SimpleHttpTransferer from the connectivity service and
        /// handler factory. It hands that to the base together with TagAccessUri.ServiceName and
        /// the other dependencies.
        /// </summary>
        public TagAccessPolicyRepo(
            IAuthenticationRepo authenticationRepo,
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
                  TagAccessUri.ServiceName)
        {
        }

        public async Task<PageResult<TagAccessPolicySummaryDto>> QueryTagAccessPolicies(string oDataQueryOptions = null)
        {
            var url = TagAccessUri.GetFilteredTagAccessPolicies;

            // The options may arrive with or without a leading '?'. A '?' is added only when it is
            // missing, so "$top=10" and "?$top=10" produce the same URL.
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                if (oDataQueryOptions[0] != '?')
                    url += "?";

                url += oDataQueryOptions;
            }

            // A total count is requested unless $count already appears anywhere in the URL, in
            // which case the caller's value is kept (for example $count=false). Example: options
            // "$top=10" give the base URL plus "?$top=10&$count=true", and null options give the
            // base URL plus "?$count=true".
            if (!url.Contains("$count"))
            {
                if (url.Contains("?"))
                    url += "&$count=true";
                else
                    url += "?$count=true";
            }

            var result = await Get<PageResult<TagAccessPolicySummaryDto>>(url);
            return result;
        }

        public async Task<PageResult<TagAccessPolicySummaryDto>> QueryTagAccessPolicies(IRestQuery<TagAccessPolicySummaryDto> userQuery)
        {
            // The typed query is flattened to its REST string and sent through the string
            // overload, so it also gets $count appended.
            var query = userQuery.AsRestQuery();
            var result = await QueryTagAccessPolicies(query);
            return result;
        }

        public async Task<IQueryResult<TagAccessPolicySummaryDto>> QueryTagAccessPoliciesContinuation(IRestQuery<TagAccessPolicySummaryDto> query)
        {
            var page = await QueryTagAccessPolicies(query.AsRestQuery());
            // The page is wrapped with the original query object through AsQueryResult, rather
            // than returned as a bare PageResult.
            return page.AsQueryResult(query);
        }

        public async Task<TagAccessPolicyDetailDto> GetTagAccessPolicyById(Guid id)
        {
            var url = TagAccessUri.GetTagAccessPolicy(id);
            var result = await Get<TagAccessPolicyDetailDto>(url);
            return result;
        }

        public async Task<TagAccessPolicyDetailDto> GetTagAccessPolicyForScope(TagAccessPolicyScope scope)
        {
            var url = TagAccessUri.GetTagAccessPolicyForScope(scope);
            var result = await Get<TagAccessPolicyDetailDto>(url);
            return result;
        }

        public async Task<TagAccessPolicyDetailDto> GetTagAccessPolicyForSku(Guid id)
        {
            var url = TagAccessUri.GetTagAccessPolicyForSku(id);
            var result = await Get<TagAccessPolicyDetailDto>(url);
            return result;
        }

        public async Task<TagAccessPolicyDetailDto> CreateTagAccessPolicy(AddTagAccessPolicyDto addDto)
        {
            // Create, update and both password calls all POST their DTO as the body and return the
            // detail DTO. They differ only in the target URL.
            var url = TagAccessUri.CreateTagAccessPolicy;
            var result = await Post<TagAccessPolicyDetailDto>(addDto, url);
            return result;
        }

        public async Task<TagAccessPolicyDetailDto> UpdateTagAccessPolicy(UpdateTagAccessPolicyDto updateDto)
        {
            var url = TagAccessUri.UpdateTagAccessPolicy;
            var result = await Post<TagAccessPolicyDetailDto>(updateDto, url);
            return result;
        }
        public async Task<TagAccessPolicyDetailDto> AddAccessPassword(AddTagAccessPasswordDto updateDto)
        {
            var url = TagAccessUri.AddAccessPassword;
            var result = await Post<TagAccessPolicyDetailDto>(updateDto, url);
            return result;
        }

        public async Task<TagAccessPolicyDetailDto> SetActiveAccessPassword(SetActiveTagAccessPasswordDto updateDto)
        {
            var url = TagAccessUri.SetActiveAccessPassword;
            var result = await Post<TagAccessPolicyDetailDto>(updateDto, url);
            return result;
        }

        public async Task<bool> DeleteTagAccessPolicy(Guid id)
        {
            var url = TagAccessUri.DeleteTagAccessPolicy(id);
            // The base Delete's flag is returned unchanged, and this method adds no checks of its
            // own.
            var result = await Delete(url);
            return result;
        }

        /// <summary>
        /// This override always throws. Because the method is not async, the exception is raised
        /// synchronously instead of being stored in the returned Task.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            throw new TagAccessPolicyRepoException(serverMessages, statusCode, url, payload);
        }

        public override async Task Handle(HttpResponseMessage response, string url, string payload)
        {
            // The raw response body is read and combined with the URL and request payload as "url
            // -- payload -- body" in the exception message.
            var serverMessage = await GetResponseString(response);
            var message = $"{url} -- {payload} -- {serverMessage}";
            throw new TagAccessPolicyRepoException(message);
        }
    }
}
