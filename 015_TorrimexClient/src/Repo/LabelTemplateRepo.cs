/*
 * Client for label templates. It covers creating, updating, querying and deleting template
 * records, fetching a catalogue by hash, fetching a template as a raw HTTP response, and uploading
 * template files through the inherited UploadMediaAsync. URLs come from LabelTemplateUri; several
 * are format strings filled by string.Format. The string query overload appends $count when it is
 * absent, and the query-object overload feeds it. Both Handle overrides throw
 * LabelTemplateRepoException.
 */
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
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.LabelTemplates;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class LabelTemplateRepo : WebRepo, ILabelTemplateRepo, IUploadLabelTemplateRepo
    {
        /// <summary>
        /// Builds a dedicated SimpleHttpTransferer for this repo and passes
        /// LabelTemplateUri.ServiceName to the base constructor.
        /// </summary>
        public LabelTemplateRepo(IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig, IServerLocationService serverLocationService,
            ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService, new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig), transferAuthorisedConfig, serverLocationService, serialiser, LabelTemplateUri.ServiceName)
        {
        }

        #region ICreateLabelTemplateRepo

        public async Task<LabelTemplateDetailDto> CreateLabelTemplate(AddLabelTemplateDto addLabelTemplateDto)
        {
            var url = LabelTemplateUri.CreateLabelTemplate;
            var dto = await Post<LabelTemplateDetailDto>(addLabelTemplateDto, url);

            return dto;
        }

        #endregion

        #region IUpdateLabelTemplateRepo

        public async Task<LabelTemplateDetailDto> UpdateLabelTemplate(UpdateLabelTemplateDto updateLabelTemplateDto)
        {
            var url = LabelTemplateUri.UpdateLabelTemplate;
            // Posts to a fixed URL with no id, so the template being updated is known only from
            // the DTO.
            var dto = await Post<LabelTemplateDetailDto>(updateLabelTemplateDto, url);

            return dto;
        }

        #endregion IUpdateLabelTemplateRepo

        public async Task<HttpResponseMessage> GetLabelTemplate(string labelTemplateUrl, string organisationId, string sas, string expiry, string friendlyName)
        {
            // The five arguments fill placeholders 0 to 4 of the GetLabelTemplate format string,
            // in this order; reordering them changes the URL produced.
            var uploadUrl = string.Format(LabelTemplateUri.GetLabelTemplate,
                labelTemplateUrl,
                organisationId,
                sas,
                expiry,
                friendlyName);

            // Returns the raw response unread instead of a deserialised DTO, so checking the
            // status and reading the content are left to the caller.
            var response = await GetResponse(HttpMethod.Get, uploadUrl);
            return response;
        }

        public async Task<LabelTemplateCatalogueDto> GetLabelTemplateCatalogue(string hash)
        {
            // The hash is inserted as placeholder 0 of the catalogue format string, and the reply
            // is deserialised into a catalogue DTO.
            var uploadUrl = string.Format(LabelTemplateUri.GetLabelTemplateCatalogue, hash);

            var result = await Get<LabelTemplateCatalogueDto>(uploadUrl);

            return result;
        }

        public async Task<bool> DeleteLabelTemplate(System.Guid labelTemplateId)
        {
            // string.Format writes the Guid in its default hyphenated form into the delete
            // template.
            var deleteUri = string.Format(LabelTemplateUri.DeleteLabelTemplate, labelTemplateId);
            var result = await Delete(deleteUri);
            return result;
        }

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            var serverResponse = await GetResponseString(responseMessage);
            // Awaits the server body so the exception text reads url -- payload -- server
            // response; the returned task always ends faulted.
            throw new LabelTemplateRepoException(url + " -- " + payload + " -- " + serverResponse);
        }

        #region IUploadLabelTemplateRepo

        public async Task<bool> UploadLabelTemplate(System.IO.Stream inputStream, string fullFilePath, UploadMediaDto mediaDto)
        {
            // The DTO, stream, file path and upload URL go to the base UploadMediaAsync, and its
            // boolean is returned unchanged.
            var returnResult = await UploadMediaAsync(mediaDto, inputStream, fullFilePath, LabelTemplateUri.UploadLabelTemplate);
            return returnResult;
        }

        public Task<bool> UploadHyperlink(UploadMediaDto mediaDto)
        {
            return Task.FromResult(false);
        }
        #endregion

        /// <inheritdoc />
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages,
            HttpStatusCode statusCode,
            string url,
            string payload)
        {
            // Not async, so the exception is raised at call time instead of through the returned
            // task.
            throw new LabelTemplateRepoException(serverMessages, statusCode, url, payload);
        }

        public async Task<PageResult<LabelTemplateSummaryDto>> QueryLabelTemplates(IRestQuery<LabelTemplateSummaryDto> query)
        {
            // The query object becomes OData text and goes through the string overload below,
            // including its '?' and $count handling.
            var returnVal = await QueryLabelTemplates(query.AsRestQuery());
            return returnVal;
        }

        public async Task<PageResult<LabelTemplateSummaryDto>> QueryLabelTemplates(string oDataQueryOptions = null)
        {
            var url = LabelTemplateUri.GetLabelTemplates;

            // Null or empty options keep the bare list URL; otherwise a '?' is added unless the
            // text already starts with one.
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                if (oDataQueryOptions[0] != '?')
                {
                    url += "?";
                }

                url += oDataQueryOptions;
            }


            // A substring check: "$count=false" also counts as present. Otherwise "$count=true" is
            // appended, e.g. "?$top=5" becomes "?$top=5&$count=true" and a URL with no '?' gets
            // "?$count=true".
            if (!url.Contains("$count"))
            {
                if (url.Contains("?"))
                {
                    url += "&$count=true";
                }
                else
                {
                    url += "?$count=true";
                }
            }

            var result = await Get<PageResult<LabelTemplateSummaryDto>>(url);

            return result;
        }
    }
}
