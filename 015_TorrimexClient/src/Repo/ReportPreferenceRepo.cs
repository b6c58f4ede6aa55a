/*
 * Reads and edits report preferences on a remote service. Each method builds a URI from
 * ReportPreferenceUri and passes it to the inherited Get, Post or Delete helpers of WebRepo. Lists
 * come back as pages of ReportPreferenceSummaryDto, while single reads and writes return
 * ReportPreferenceDetailDto. Creation and update take separate add and update DTOs. The
 * string-based QueryReportPreferences assembles all query text, and the IRestQuery overloads route
 * through it. The two Handle overrides convert error responses into ReportPreferenceRepoException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.ReportPreferences;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class ReportPreferenceRepo : WebRepo, IReportPreferenceRepo
    {
        /// <summary>
        /// Each instance builds its own SimpleHttpTransferer and gives the base
        /// ReportPreferenceUri.ServiceName as its service name.
        /// </summary>
        public ReportPreferenceRepo(
            IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser)
            : base(authenticationRepo, onlineConnectivityService,
                  new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory), transferAuthorisedConfig,
                  serverLocationService, serialiser, ReportPreferenceUri.ServiceName)
        {
        }

        /// <summary>
        /// Appends OData options to the list URI and makes sure a $count option is present. For
        /// example, "$filter=x" becomes base + "?$filter=x&amp;$count=true". A null argument yields
        /// base + "?$count=true" if the base has no '?'.
        /// </summary>
        public async Task<PageResult<ReportPreferenceSummaryDto>> QueryReportPreferences(string oDataQueryOptions = null)
        {
            var actualUri = ReportPreferenceUri.GetReportPreferences;

            // A leading '?' in the options is kept as is; otherwise one is added before them.
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                // Start with the query uri
                if (oDataQueryOptions[0] != '?')
                {
                    actualUri += "?";
                }

                actualUri += oDataQueryOptions;
            }

            // Ensure the count option if not supplied
            if (!actualUri.Contains("$count"))
            {
                // The outer check matches "$count" anywhere as a substring, so any caller value
                // such as $count=false is left alone. This branch only picks the separator: '&' if
                // a query string already exists, otherwise '?'.
                if (actualUri.Contains("?"))
                {
                    actualUri += "&$count=true";
                }
                else
                {
                    actualUri += "?$count=true";
                }
            }

            var result = await this.Get<PageResult<ReportPreferenceSummaryDto>>(actualUri);
            return result;
        }

        public async Task<PageResult<ReportPreferenceSummaryDto>> QueryReportPreferences(IRestQuery<ReportPreferenceSummaryDto> query)
        {
            // Goes through the string overload so the count option is added in one place.
            var result = await this.QueryReportPreferences(query.AsRestQuery());
            return result;
        }

        public async Task<IQueryResult<ReportPreferenceSummaryDto>> QueryReportPreferencesContinuation(IRestQuery<ReportPreferenceSummaryDto> query)
        {
            // The page is converted using the original query object rather than only its text.
            var printTemplates = await this.QueryReportPreferences(query.AsRestQuery());
            return printTemplates.AsQueryResult(query);
        }

        public async Task<ReportPreferenceDetailDto> CreateReportPreference(AddReportPreferenceDto addDto)
        {
            var actualUri = ReportPreferenceUri.CreateReportPreference;
            // The body is the add DTO, but the response is read as the detail DTO.
            var result = await this.Post<ReportPreferenceDetailDto>(addDto, actualUri);
            return result;
        }
        public async Task<ReportPreferenceDetailDto> UpdateReportPreference(UpdateReportPreferenceDto updateDto)
        {
            var actualUri = ReportPreferenceUri.UpdateReportPreference;
            // Update also uses POST and only differs from create by URI and DTO type.
            var result = await this.Post<ReportPreferenceDetailDto>(updateDto, actualUri);
            return result;
        }

        public async Task<ReportPreferenceDetailDto> GetReportPreferenceById(Guid id)
        {
            var actualUri = ReportPreferenceUri.GetReportPreference(id);
            // Fetches one preference as the detail DTO using the id-specific URI.
            var result = await this.Get<ReportPreferenceDetailDto>(actualUri);
            return result;
        }

        public async Task<bool> Delete(Guid id)
        {
            // The bool comes from the delete call on the id-specific URI.
            var actualUri = ReportPreferenceUri.DeleteReportPreference(id);
            var result = await Delete(actualUri);
            return result;
        }

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // Reads the raw body and throws with the URL and payload joined by " -- "; the method
            // never returns normally.
            var rawErrorString = await GetResponseString(responseMessage);
            throw new ReportPreferenceRepoException($"{url} -- {payload} -- {rawErrorString}");
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, String url, String payload)
        {
            // Carries the structured server messages and status code into the exception and throws
            // synchronously rather than returning a Task.
            throw new ReportPreferenceRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
