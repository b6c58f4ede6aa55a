/*
 * Reads and updates password policies over HTTP through the WebRepo base, which receives request
 * URIs built from PasswordPolicyUri via the inherited Get and Post. QueryItems appends any caller
 * OData options and makes sure a $count=true parameter is present on the query. Both Handle
 * overrides throw PasswordPolicyRepoException: one with the URL, payload and raw response text,
 * the other with the server messages and status code.
 */
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.PasswordPolicies;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.RelativeUri;
using Melvetor.Squid.Contract.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torrimex.Client.Repo
{
    public class PasswordPolicyRepo : WebRepo, IPasswordPolicyRepo
    {
        private readonly ISerialiserService _serialiser;

        /// <summary>
        /// The base gets a new SimpleHttpTransferer built from the connectivity service and handler
        /// factory, along with the service name from PasswordPolicyUri.
        /// </summary>
        public PasswordPolicyRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService, IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig, IServerLocationService serverLocationService, ISerialiserService serialiser)
            : base(authenticationRepo, onlineConnectivityService, new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory), transferAuthorisedConfig, serverLocationService, serialiser, PasswordPolicyUri.ServiceName)
        {
            _serialiser = serialiser;
        }

        public async Task<PageResult<PasswordPolicySummaryDto>> QueryItems(string oDataQueryOptions = null)
        {
            string absoluteUri = PasswordPolicyUri.GetPasswordPolicies;

            if (!String.IsNullOrEmpty(oDataQueryOptions))
            {
                // A '?' is added only when the options lack a leading one, so "$top=10" and
                // "?$top=10" both end up with a single separator.
                if (!(oDataQueryOptions[0] == '?'))
                {
                    absoluteUri += "?";
                }

                absoluteUri += oDataQueryOptions;
            }

            // An existing "$count" anywhere in the URI is left alone. Otherwise "?$top=10" becomes
            // "?$top=10&$count=true", and an empty query becomes "?$count=true".
            if (!absoluteUri.Contains("$count"))
            {
                if (absoluteUri.Contains("?"))
                {
                    absoluteUri += "&$count=true";
                }
                else
                {
                    absoluteUri += "?$count=true";
                }
            }

            return await Get<PageResult<PasswordPolicySummaryDto>>(absoluteUri);
        }

        public async Task<PasswordPolicyDetailDto> GetPolicy(Guid Id)
        {
            // The id is added as a path segment in Guid's default hyphenated format.
            string absoluteUri = $"{PasswordPolicyUri.GetPasswordPolicy}/{Id.ToString()}";

            return await Get<PasswordPolicyDetailDto>(absoluteUri);
        }

        public async Task<PasswordPolicyDetailDto> UpdatePolicy(PasswordPolicyDetailDto policyDto)
        {
            string absoluteUri = PasswordPolicyUri.UpdatePasswordPolicy;

            return await Post<PasswordPolicyDetailDto>(policyDto, absoluteUri);
        }

        /// <summary>
        /// Always throws, joining url, payload and response text with " -- ".
        /// </summary>
        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            string responseContent = await GetResponseString(responseMessage);

            throw new PasswordPolicyRepoException($"{url} -- {payload} -- {responseContent}");
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages,
            HttpStatusCode statusCode, string url, string payload)
        {

            throw new PasswordPolicyRepoException(serverMessages,
                statusCode, url, payload);
        }
    }
}
