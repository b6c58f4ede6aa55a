/*
 * Gives the client typed calls for templates, using the same pattern as the other web
 * repositories. Each method builds a relative path and hands it, with any DTO, to the inherited
 * Get, Post or Delete. GetTemplatesForType is the one method that builds its query in code instead
 * of taking one, and it sends that query through the shared query path. Refusals reach the two
 * Handle overrides, and both always throw a TemplateRepoException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Services;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Web repository for templates (Api/Templates). Server refusals become TemplateRepoExceptions.
    /// </summary>
    public class TemplateRepo : WebRepo, ITemplateRepo
    {
        private const string ServiceName = "Api/Templates";

        /// <summary>
        /// Builds its own transferer like the other repositories; ServiceName makes every relative
        /// path land under Api/Templates.
        /// </summary>
        public TemplateRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig, serverLocationService, serialiser, ServiceName)
        {
        }

        public async Task<PageResult<TemplateSummaryDto>> QueryTemplates(string oDataQueryOptions = null) =>
            await Get<PageResult<TemplateSummaryDto>>(WithODataOptions("GetFilteredTemplates", oDataQueryOptions));

        public async Task<PageResult<TemplateSummaryDto>> QueryTemplates(IRestQuery<TemplateSummaryDto> query) =>
            await QueryTemplates(query.AsRestQuery());

        /// <summary>
        /// The null-conditional returns null instead of throwing when no page comes back; otherwise
        /// the page is wrapped with its query.
        /// </summary>
        public async Task<IQueryResult<TemplateSummaryDto>> QueryTemplatesContinuation(IRestQuery<TemplateSummaryDto> query) =>
            (await QueryTemplates(query.AsRestQuery()))?.AsQueryResult(query);

        /// <summary>
        /// The public name is GetTemplateById, but the server path is GetTemplate/{id}.
        /// </summary>
        public async Task<TemplateDetailDto> GetTemplateById(Guid id) => await Get<TemplateDetailDto>($"GetTemplate/{id}");

        public async Task<TemplateDetailDto> CreateTemplate(AddTemplateDto addDto) => await Post<TemplateDetailDto>(addDto, "CreateTemplate");

        public async Task<TemplateDetailDto> UpdateTemplate(UpdateTemplateDto updateDto) => await Post<TemplateDetailDto>(updateDto, "UpdateTemplate");

        public async Task<bool> DeleteTemplate(Guid id) => await Delete($"DeleteTemplate/{id}");

        /// <summary>
        /// The nullable cutoff and the endpoint name go to the inherited DeletedSince helper, which
        /// builds the path.
        /// </summary>
        public async Task<List<Guid>> GetDeletedTemplates(long? deletedOnOrAfter) =>
            await Get<List<Guid>>(DeletedSince("GetDeletedTemplates", deletedOnOrAfter));

        /// <summary>
        /// Builds a query on TemplateSummaryDto.TemplateType with templateTarget and sends it
        /// through the IRestQuery overload. It therefore hits GetFilteredTemplates like any other
        /// query and returns a single page.
        /// </summary>
        public async Task<PageResult<TemplateSummaryDto>> GetTemplatesForType(TemplateFor templateTarget) =>
            await QueryTemplates(QueryBuilder<TemplateSummaryDto>.NewQuery(t => t.TemplateType, templateTarget).Build());

        public async Task<List<TemplateDetailDto>> GetDetailedTemplates(GetDetailedTemplatesDto dto) =>
            await Post<List<TemplateDetailDto>>(dto, "GetDetailedTemplates");

        /// <summary>
        /// The exception text is the URL, the payload and the response body joined by " -- ";
        /// nothing is returned.
        /// </summary>
        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            throw new TemplateRepoException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        /// <summary>
        /// Keeps the server's own messages and the status code in the exception.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            throw new TemplateRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
