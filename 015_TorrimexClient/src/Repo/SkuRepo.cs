/*
 * Gives the client typed calls for SKUs. Each public method turns its arguments into a relative
 * path, plus a DTO body where needed, and passes them to the Get, Post or Delete it inherits from
 * WebRepo. The overloads that take an IRestQuery render it to a query string and reuse the string
 * overloads, so both forms reach the same endpoint. When the server refuses a request, the base
 * calls one of the two Handle overrides, and both always throw a SkuRepoException.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Web repository for SKUs (Api/Skus). Server refusals become SkuRepoExceptions.
    /// </summary>
    public class SkuRepo : WebRepo, ISkuRepo
    {
        private const string ServiceName = "Api/Skus";

        /// <summary>
        /// Each instance builds its own SimpleHttpTransferer from the connectivity service, handler
        /// factory and transfer config. ServiceName is passed on so that every relative path below
        /// lands under Api/Skus.
        /// </summary>
        public SkuRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig, serverLocationService, serialiser, ServiceName)
        {
        }

        public async Task<PageResult<SkuSummaryDto>> QuerySkus(string oDataQueryOptions = null) =>
            await Get<PageResult<SkuSummaryDto>>(WithODataOptions("GetFilteredSkus", oDataQueryOptions));

        public async Task<PageResult<SkuSummaryDto>> QuerySkus(IRestQuery<SkuSummaryDto> query) => await QuerySkus(query.AsRestQuery());

        /// <summary>
        /// If the page comes back null, the null-conditional returns null instead of throwing.
        /// Otherwise the page is wrapped together with the query that produced it.
        /// </summary>
        public async Task<IQueryResult<SkuSummaryDto>> QuerySkusContinuation(IRestQuery<SkuSummaryDto> query) =>
            (await QuerySkus(query.AsRestQuery()))?.AsQueryResult(query);

        public async Task<SkuDetailDto> GetSku(Guid id) => await Get<SkuDetailDto>($"GetSku/{id}");

        public async Task<SkuDetailDto> CreateSku(AddSkuDto addDto) => await Post<SkuDetailDto>(addDto, "CreateSku");

        public async Task<SkuDetailDto> UpdateSku(UpdateSkuDto updateDto) => await Post<SkuDetailDto>(updateDto, "UpdateSku");

        public async Task<bool> DeleteSku(Guid id) => await Delete($"DeleteSku/{id}");

        public async Task<List<Guid>> GetDeletedSkus(long? deletedOnOrAfter) => await Get<List<Guid>>(DeletedSince("GetDeletedSkus", deletedOnOrAfter));

        public async Task<PageResult<SkuStockCountDto>> GetSkuStockCount(string oDataQueryOptions = null) =>
            await Get<PageResult<SkuStockCountDto>>(WithODataOptions("GetSkuStockCount", oDataQueryOptions));

        public async Task<PageResult<SkuStockCountDto>> GetSkuStockCount(IRestQuery<SkuStockCountDto> query) =>
            await GetSkuStockCount(query.AsRestQuery());

        /// <summary>
        /// A bool interpolates as True or False, so the path ends in ?includeChildren=True or
        /// ?includeChildren=False.
        /// </summary>
        public async Task<IList<PlaceSkuStockCountDto>> GetSkuStockCountForPlace(Guid placeId, bool includeChildren) =>
            await Get<List<PlaceSkuStockCountDto>>($"GetSkuStockCountForPlace/{placeId}?includeChildren={includeChildren}");

        public async Task<IList<SkuDetailDto>> GetSkusWithProperty(string propertyName, string propertyValue) =>
            await Get<List<SkuDetailDto>>(WithProperty("GetSkusWithProperty", propertyName, propertyValue));

        public async Task<List<SkuDetailDto>> GetDetailedSkus(GetDetailedSkusDto dto) => await Post<List<SkuDetailDto>>(dto, "GetDetailedSkus");

        public async Task<IList<SkuSummaryDto>> SearchSkus(SearchCollectionDto searchSkuQueryDto) =>
            await Post<List<SkuSummaryDto>>(searchSkuQueryDto, "SearchSkus");

        /// <summary>
        /// The barcode is escaped so that characters such as a slash stay within one path segment:
        /// "AB/12" becomes "AB%2F12". A null barcode makes Uri.EscapeDataString throw before any
        /// request is sent.
        /// </summary>
        public async Task<SkuSummaryDto> GetSkuWithBarcode(string barcode) =>
            await Get<SkuSummaryDto>($"GetSkuWithBarcode/{Uri.EscapeDataString(barcode)}");

        public async Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto) =>
            await UploadMediaAsync(mediaDto, inputStream, fullFilePath, "UploadMedia");

        /// <summary>
        /// Sends to the same UploadMedia endpoint as UploadMedia, but with no stream and no file
        /// path, so the DTO alone describes the link.
        /// </summary>
        public async Task<bool> UploadHyperlink(UploadMediaDto mediaDto) => await UploadMediaAsync(mediaDto, null, null, "UploadMedia");

        public async Task<SkuDetailDto> DeleteMedia(Guid itemId, Guid mediaId) => await Delete<SkuDetailDto>($"DeleteMedia/{itemId}/{mediaId}");

        /// <summary>
        /// Posts no body; the item and media ids in the path are all the server receives.
        /// </summary>
        public async Task<SkuDetailDto> MakePrimaryImage(Guid itemId, Guid mediaId) =>
            await Post<SkuDetailDto>(null, $"SetPrimaryImage/{itemId}/{mediaId}");

        /// <summary>
        /// Covers refusals without structured server messages. The exception text is the URL, the
        /// payload and the response body joined by " -- ", and the method never completes normally.
        /// </summary>
        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            throw new SkuRepoException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        /// <summary>
        /// Covers refusals where the server sent its own messages, which are kept along with the
        /// status code. Because it throws synchronously, no faulted Task is ever returned.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            throw new SkuRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
