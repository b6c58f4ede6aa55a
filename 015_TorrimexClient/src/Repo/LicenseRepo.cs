/*
 * Reads agent and module licenses from the server's license service. Each list query, whether
 * given as a raw OData string or as a typed IRestQuery, ends in a string overload that appends the
 * options and forces a count flag before the GET. Single agent licenses can be fetched by Guid or
 * by string key. The two Handle overrides turn an error response into a thrown
 * LicenseRepoException.
 */
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Licenses;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;
using Melvetor.Squid.Contract.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
namespace Torrimex.Client.Repo
{
    public class LicenseRepo : WebRepo, ILicenseRepo
    {
        /// <summary>
        /// Creates a fresh SimpleHttpTransferer for this repo and binds the base to
        /// LicenseUri.ServiceName; the body is empty.
        /// </summary>
        public LicenseRepo(IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser)
            : base(authenticationRepo,
                    onlineConnectivityService,
                    new Contract.Http.SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory),
                    transferAuthorisedConfig,
                    serverLocationService,
                    serialiser,
                    LicenseUri.ServiceName)
        {
        }

        public async Task<PageResult<ReadLicenseAgentDto>> QueryAgentLicenses(string oDataQueryOptions = null)
        {
            var uri = LicenseUri.GetAgentLicenses;

            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                // The caller may leave off the leading '?': "$skip=20" and "?$skip=20" both append
                // "?$skip=20".
                if (oDataQueryOptions[0] != '?') uri += "?";
                uri += oDataQueryOptions;
            }

            // double-check we have the count
            if (!uri.Contains("$count"))
            {
                // For example, "$skip=20" gives "?$skip=20&$count=true", and no options give
                // "?$count=true". A "$count" anywhere in the URI, even inside a filter value,
                // skips this step.
                if (uri.Contains("?"))
                    uri += "&$count=true";
                else
                    uri += "?$count=true";
            }

            var licenses = await Get<PageResult<ReadLicenseAgentDto>>(uri);

            return licenses;
        }

        /// <summary>
        /// Converts the typed query to an OData string and delegates, so the count flag still gets
        /// added.
        /// </summary>
        public async Task<PageResult<ReadLicenseAgentDto>> QueryAgentLicenses(IRestQuery<ReadLicenseAgentDto> query)
        {
            var licenses = await QueryAgentLicenses(query.AsRestQuery());
            return licenses;
        }

        /// <summary>
        /// Same GET as above, then AsQueryResult wraps the page together with the query that
        /// produced it.
        /// </summary>
        public async Task<IQueryResult<ReadLicenseAgentDto>> QueryAgentLicensesContinuation(IRestQuery<ReadLicenseAgentDto> query)
        {
            var licenses = await QueryAgentLicenses(query.AsRestQuery());
            return licenses.AsQueryResult(query);
        }

        /// <summary>
        /// Mirrors QueryAgentLicenses step for step, but targets LicenseUri.GetModuleLicenses and
        /// yields module license DTOs.
        /// </summary>
        public async Task<PageResult<ReadLicenseModuleDto>> QueryModuleLicenses(string oDataQueryOptions = null)
        {
            var uri = LicenseUri.GetModuleLicenses;

            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                // A missing '?' is supplied here, so options are accepted with or without it.
                if (oDataQueryOptions[0] != '?') uri += "?";
                uri += oDataQueryOptions;
            }

            // double-check we have the count
            if (!uri.Contains("$count"))
            {
                // The count flag is joined with '&' or '?' depending on whether a query string
                // already exists.
                if (uri.Contains("?"))
                    uri += "&$count=true";
                else
                    uri += "?$count=true";
            }

            var licenses = await Get<PageResult<ReadLicenseModuleDto>>(uri);

            return licenses;
        }

        public async Task<PageResult<ReadLicenseModuleDto>> QueryModuleLicenses(IRestQuery<ReadLicenseModuleDto> query)
        {
            var licenses = await QueryModuleLicenses(query.AsRestQuery());
            return licenses;
        }

        public async Task<IQueryResult<ReadLicenseModuleDto>> QueryModuleLicensesContinuation(IRestQuery<ReadLicenseModuleDto> query)
        {
            // Fetches the module page, then AsQueryResult pairs it with the query.
            var licenses = await QueryModuleLicenses(query.AsRestQuery());
            return licenses.AsQueryResult(query);
        }

        public async Task<ReadLicenseAgentDto> GetAgentLicense(Guid id)
        {
            // The Guid overload of LicenseUri.GetAgentLicense builds the path; the local is named
            // scopes but holds the agent license.
            var uri = LicenseUri.GetAgentLicense(id);

            var scopes = await Get<ReadLicenseAgentDto>(uri);

            return scopes;
        }

        public async Task<ReadLicenseAgentDto> GetAgentLicense(string key)
        {
            // The string overload looks the license up by key instead of by id, and both return
            // the same DTO type.
            var uri = LicenseUri.GetAgentLicense(key);

            var license = await Get<ReadLicenseAgentDto>(uri);

            return license;
        }

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // Reads the raw body and throws it as "url -- payload -- error", so this method never
            // completes normally.
            string error = await GetResponseString(responseMessage);
            throw new LicenseRepoException(url + " -- " + payload + " -- " + error);
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages,
            HttpStatusCode statusCode,
            string url,
            string payload)
        {
            // Not async, so the exception reaches the caller directly rather than through a
            // faulted Task.
            throw new LicenseRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
