/*
 * Repository for application setting profiles that talks to a remote service over HTTP. Each
 * public method builds a URI from AppSettingUri and hands it to the inherited Get, Post or Delete
 * helpers, with a SimpleHttpTransferer made in the constructor. The two Handle overrides turn
 * server messages or a raw response into a thrown AppSettingRepoException. The profile queries all
 * go through the string overload, which makes sure the request asks for a total count.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.AppSettings;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;
using Newtonsoft.Json.Linq;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// App Setting repo
    /// </summary>
    public class AppSettingRepo : WebRepo, IAppSettingRepo
    {
        /// <inheritdoc />
        public AppSettingRepo(
            IAuthenticationRepo authenticationRepo, 
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser) 
            : base(authenticationRepo, onlineConnectivityService, new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory), transferAuthorisedConfig, serverLocationService, serialiser, AppSettingUri.ServiceName)
        {
        }

        /// <inheritdoc />
        public async Task<ApplicationSettingProfileDetailDto> CreateAppsettingProfile(AddApplicationSettingProfileDto addDto)
        {
            // The add DTO is sent as the POST body, and the reply is deserialised into the detail
            // DTO, which can carry server-assigned values.
            var uri = AppSettingUri.CreateAppSettingProfile;
            return await Post<ApplicationSettingProfileDetailDto>(addDto, uri);
        }

        /// <inheritdoc />
        public async Task<bool> DeleteAppSettingProfile(Guid id)
        {
            var uri = AppSettingUri.DeleteAppSettingProfile(id);
            // The bool comes straight from the base Delete helper; this method adds no handling of
            // its own.
            return await Delete(uri);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<ApplicationSettingProfileDetailDto>> GetApplicationSettingProfilesForUser(Guid userId, ApplicationTypeEnum applicationType)
        {
            // This route filters by application type, unlike GetAppSettingProfileForUser, which
            // asks for every profile of the user.
            var uri = AppSettingUri.GetAppSettingForUser(userId, applicationType);
            return await Get<IEnumerable<ApplicationSettingProfileDetailDto>>(uri);
        }

        /// <inheritdoc />
        public async Task<ApplicationSettingProfileDetailDto> GetAppSettingProfiileById(Guid id)
        {
            var uri = AppSettingUri.GetAppSettingProfileById(id);
            return await Get<ApplicationSettingProfileDetailDto>(uri);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<ApplicationSettingProfileDetailDto>> GetAppSettingProfileForUser(Guid userId)
        {
            var uri = AppSettingUri.GetAppSettingProfilesForUser(userId);
            return await Get<IEnumerable<ApplicationSettingProfileDetailDto>>(uri);
        }
        
        /// <inheritdoc />
        public async Task<AppSettingDto> GetAppSettingTemplate(ApplicationTypeEnum appType, Guid? id = null) 
        {
            // A null id is passed on unchanged, so AppSettingUri decides whether the route carries
            // it.
            var uri = AppSettingUri.GetAppSettingTemplate(appType, id);
            return await Get<AppSettingDto>(uri);
        }
        
        /// <inheritdoc />
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // This always throws, so the returned task never completes normally and the messages,
            // status, url and payload reach the caller inside the exception.
            throw new AppSettingRepoException(serverMessages, statusCode, url, payload);
        }

        /// <inheritdoc />
        public override async Task Handle(HttpResponseMessage response, string url, string payload)
        {
            // The body is read before throwing so the message can hold url, payload and response
            // text joined by " -- ".
            var responseContent = await WebRepo.GetResponseString(response);
            throw new AppSettingRepoException(url + " -- " + payload + " -- " + responseContent);
        }

        /// <inheritdoc />
        public async Task<PageResult<ApplicationSettingProfileSummaryDto>> QueryAppSettingProfiles(string oDataQueryOptions = null)
        {
            var uri = AppSettingUri.GetAppSettingProfiles;
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                // A leading '?' is kept as given; otherwise one is inserted, so "$top=10" becomes
                // "?$top=10".
                if (oDataQueryOptions[0] != '?')
                {
                    uri += "?";
                }
                uri += oDataQueryOptions;
            }

            // The check scans the whole URI, so any "$count" already there, even "$count=false",
            // is left alone and nothing is added.
            if (!uri.Contains("$count")) 
            {
                // For example, "?$top=10" gives "?$top=10&$count=true", while empty or null
                // options give "?$count=true".
                if (uri.Contains("?"))
                {
                    uri += "&$count=true";
                } 
                else 
                {
                    uri += "?$count=true";
                }
            }

            return await Get<PageResult<ApplicationSettingProfileSummaryDto>>(uri);
        }
        
        /// <inheritdoc />
        public async Task<PageResult<ApplicationSettingProfileSummaryDto>> QueryAppSettingProfiles(IRestQuery<ApplicationSettingProfileSummaryDto> query)
        {
            // The typed query is flattened to its REST string, so it gets the same '?' and $count
            // handling.
            return await QueryAppSettingProfiles(query.AsRestQuery());
        }
        
        /// <inheritdoc />
        public async Task<IQueryResult<ApplicationSettingProfileSummaryDto>> QueryAppSettingProfilesContinuation(IRestQuery<ApplicationSettingProfileSummaryDto> query)
        {
            var profileSummaries = await QueryAppSettingProfiles(query.AsRestQuery());

            // The page is wrapped together with the original query, so the result can be used to
            // ask for later pages.
            return profileSummaries.AsQueryResult(query);
        }
        
        /// <inheritdoc />
        public async Task<ApplicationSettingProfileDetailDto> UpdateAppsettingProfile(UpdateApplicationSettingProfileDto updateDto)
        {
            // Updates are also sent as a POST, not a PUT, with the update DTO as the body.
            var uri = AppSettingUri.UpdateAppSettingProfile;
            return await Post<ApplicationSettingProfileDetailDto>(updateDto, uri);
        }
    }
}
