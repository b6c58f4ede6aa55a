/*
 * Client for the reason endpoints: filtered paging with a continuation form, reads by id, create,
 * update, delete, lists per scope, and ids of reasons deleted since a given value. Every method
 * only forms a relative route and hands it, with any DTO, to the inherited Get, Post or Delete.
 * The constructor passes the Api/Reasons name and a freshly built SimpleHttpTransferer to WebRepo.
 * Both Handle overrides throw ReasonRepoException.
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
using Torrimex.Client.Model.Dto.Reasons;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Web repository for reasons (Api/Reasons). Server refusals become ReasonRepoExceptions.
    /// </summary>
    public class ReasonRepo : WebRepo, IReasonRepo
    {
        private const string ServiceName = "Api/Reasons";

        public ReasonRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig, serverLocationService, serialiser, ServiceName)
        {
        }

        /// <summary>
        /// Both other reason queries end in this call to the GetFilteredReasons route.
        /// </summary>
        public async Task<PageResult<ReasonSummaryDto>> QueryReasons(string oDataQueryOptions = null) =>
            await Get<PageResult<ReasonSummaryDto>>(WithODataOptions("GetFilteredReasons", oDataQueryOptions));

        /// <summary>
        /// Converts the typed query with AsRestQuery and reuses the string overload.
        /// </summary>
        public async Task<PageResult<ReasonSummaryDto>> QueryReasons(IRestQuery<ReasonSummaryDto> query) => await QueryReasons(query.AsRestQuery());

        /// <summary>
        /// A null page gives null. Otherwise the original query is passed to AsQueryResult.
        /// </summary>
        public async Task<IQueryResult<ReasonSummaryDto>> QueryReasonsContinuation(IRestQuery<ReasonSummaryDto> query) =>
            (await QueryReasons(query.AsRestQuery()))?.AsQueryResult(query);

        public async Task<ReasonDetailDto> GetReasonById(Guid id) => await Get<ReasonDetailDto>($"GetReason/{id}");

        public async Task<ReasonDetailDto> CreateReason(AddReasonDto addDto) => await Post<ReasonDetailDto>(addDto, "CreateReason");

        public async Task<ReasonDetailDto> UpdateReason(UpdateReasonDto updateDto) => await Post<ReasonDetailDto>(updateDto, "UpdateReason");

        /// <summary>
        /// Returns only the bool from the base Delete.
        /// </summary>
        public async Task<bool> DeleteReason(Guid id) => await Delete($"DeleteReason/{id}");

        /// <summary>
        /// Interpolation calls ToString on the enum, which gives the member name, or the number for
        /// a value with no defined member.
        /// </summary>
        public async Task<List<ReasonSummaryDto>> GetReasonsFor(ReasonScope scope) => await Get<List<ReasonSummaryDto>>($"GetReasonsFor/{scope}");

        /// <summary>
        /// deletedOnOrAfter may be null. DeletedSince builds the path from it and the route name.
        /// </summary>
        public async Task<List<Guid>> GetDeletedReasons(long? deletedOnOrAfter) =>
            await Get<List<Guid>>(DeletedSince("GetDeletedReasons", deletedOnOrAfter));

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // The ReasonRepoException is thrown after the response body has been read, so it is
            // stored in the returned task. Its message is url, payload and body separated by " --
            // ".
            throw new ReasonRepoException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // This override is not async, so the throw happens during the call, before any Task
            // exists.
            throw new ReasonRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
