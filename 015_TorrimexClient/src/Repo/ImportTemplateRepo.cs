/*
 * Client-side repository for file import templates. It builds each request address from
 * ImportTemplateUri, sends it through the Get, Post and Delete helpers inherited from WebRepo, and
 * returns the deserialised DTOs. Listing calls accept either raw OData option text or an
 * IRestQuery, and both typed overloads funnel into the string overload. The two Handle overrides
 * receive a response together with the request's url and payload, and throw
 * ImportTemplateRepoException.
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
using Torrimex.Client.Model.Dto.FileImportTemplateDtos;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class ImportTemplateRepo : WebRepo, IImportTemplateRepo
    {

        /// <summary>
        /// Hands the base a new SimpleHttpTransferer, built from the same connectivity service and
        /// handler factory, along with this repo's service name.
        /// </summary>
        public ImportTemplateRepo(IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser) : base(authenticationRepo, onlineConnectivityService, 
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory), 
                transferAuthorisedConfig, serverLocationService, serialiser, ImportTemplateUri.ServiceName)
        {

        }

        public async Task<PageResult<FileImportTemplateSummaryDto>> QueryImportTemplates(string oDataQueryOptions = null)
        {
            var uri = ImportTemplateUri.GetfilteredFileImportTemplates;
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                // A '?' is added only when the options don't already start with one, so "$top=10"
                // and "?$top=10" both produce the same uri.
                if (oDataQueryOptions[0] != '?') uri += "?";
                uri += oDataQueryOptions;
            }
            // Appends $count=true unless the text "$count" already appears, using '&' when a query
            // string exists. For example, "?$top=10" becomes "?$top=10&$count=true", and no
            // options gives "?$count=true". Because this is a substring test, a caller's
            // "$count=false" is left as it is.
            if (!uri.Contains("$count"))
            {
                if (uri.Contains("?")) uri += "&$count=true";
                else uri += "?$count=true";
            }
            var pagedResult = await Get<PageResult<FileImportTemplateSummaryDto>>(uri);
            return pagedResult;
        }

        public async Task<PageResult<FileImportTemplateSummaryDto>> QueryImportTemplates(IRestQuery<FileImportTemplateSummaryDto> query)
        {
            var pagedResult = await QueryImportTemplates(query.AsRestQuery());
            return pagedResult;
        }

        public async Task<IQueryResult<FileImportTemplateSummaryDto>> QueryImportTemplatesContinuation(IRestQuery<FileImportTemplateSummaryDto> query)
        {
            var pagedResult = await QueryImportTemplates(query.AsRestQuery());
            // Performs the same fetch as the overload above, then converts the page with
            // AsQueryResult, passing the original query along.
            return pagedResult.AsQueryResult(query);
        }

        public async Task<FileImportTemplateDetailDto> CreateImportTemplate(AddFileImportTemplateDto addDto)
        {
            var url = ImportTemplateUri.CreateFileImportTemplate;
            var result = await Post<FileImportTemplateDetailDto>(addDto, url);
            return result;
        }

        public async Task<FileImportTemplateDetailDto> UpdateImportTemplate(UpdateFileImportTemplateDto updateDto)
        {
            var url = ImportTemplateUri.UpdateFileImportTemplate;
            // Updates are sent with Post, like creates, but to the separate update address.
            var result = await Post<FileImportTemplateDetailDto>(updateDto, url);
            return result;
        }

        public async Task<FileImportTemplateDetailDto> GetImportTemplateById(Guid id)
        {
            var url = ImportTemplateUri.GetFileImportTemplate(id);
            var result = await Get<FileImportTemplateDetailDto>(url);
            return result;
        }

        public async Task<bool> Delete(Guid id)
        {
            var uri = ImportTemplateUri.DeleteFileImportTemplate(id);
            var result = await Delete(uri);
            return result;
        }

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            var responseString = await GetResponseString(responseMessage);
            // The exception message joins url, payload and response body with " -- " separators.
            throw new ImportTemplateRepoException(url + " -- " + payload + " -- " + responseString);
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode,
            string url, string payload)
        {
            // The server messages and status code are passed to the exception unchanged instead of
            // being flattened into text.
            throw new ImportTemplateRepoException(serverMessages, statusCode, url, payload);
        }




    }
}
