/*
 * Wraps the item endpoints of the server: filtered paging, single reads, creation, many narrow
 * updates, consumption and restoration, deletion, event records, property look-ups and media. Each
 * public method only picks a relative route and the DTO to send, then delegates to the inherited
 * Get, Post, Delete or UploadMediaAsync. Everything else is left to the WebRepo base, which
 * receives the authentication repo, the serialiser and the SimpleHttpTransferer that the
 * constructor creates. Refusals come back through the two Handle overrides, which always throw
 * ItemRepoException.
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
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Web repository for items (Api/Items). Server refusals become ItemRepoExceptions.
    /// </summary>
    public class ItemRepo : WebRepo, IItemRepo
    {
        private const string ServiceName = "Api/Items";

        /// <summary>
        /// A new SimpleHttpTransferer is built for each repository instance. The connectivity
        /// service goes both into that transferer and directly to the base.
        /// </summary>
        public ItemRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig, serverLocationService, serialiser, ServiceName)
        {
        }

        /// <summary>
        /// Both other query methods funnel into this overload, so the GetFilteredItems route and
        /// the WithODataOptions call are set only here. When no options are given, null is handed
        /// to WithODataOptions.
        /// </summary>
        public async Task<PageResult<ItemSummaryDto>> QueryItems(string oDataQueryOptions = null) =>
            await Get<PageResult<ItemSummaryDto>>(WithODataOptions("GetFilteredItems", oDataQueryOptions));

        /// <summary>
        /// Converts the typed query into its option string with AsRestQuery and reuses the string
        /// overload.
        /// </summary>
        public async Task<PageResult<ItemSummaryDto>> QueryItems(IRestQuery<ItemSummaryDto> query) =>
            await QueryItems(query.AsRestQuery());

        /// <summary>
        /// The same query object is used to build the request and is then passed to AsQueryResult.
        /// If the page comes back null, the null-conditional returns null instead of calling
        /// AsQueryResult on null.
        /// </summary>
        public async Task<IQueryResult<ItemSummaryDto>> QueryItemsContinuation(IRestQuery<ItemSummaryDto> query) =>
            (await QueryItems(query.AsRestQuery()))?.AsQueryResult(query);

        public async Task<ItemDetailDto> GetItemDetail(Guid id) => await Get<ItemDetailDto>($"GetItem/{id}");

        public async Task<ItemDetailDto> CreateItem(AddItemDto item) => await Post<ItemDetailDto>(item, "CreateItem");

        /// <summary>
        /// Each update posts its own DTO type to its own route and returns the item detail that the
        /// server sends back. The same pattern runs through UpdateItemMultiplier.
        /// </summary>
        public async Task<ItemDetailDto> UpdateItem(UpdateItemDto updateItemDto) => await Post<ItemDetailDto>(updateItemDto, "UpdateItem");

        public async Task<ItemDetailDto> UpdateTag(UpdateItemTagDto updateItemTagDto) => await Post<ItemDetailDto>(updateItemTagDto, "UpdateItemTag");

        public async Task<ItemDetailDto> UpdateItemPlace(UpdateItemPlaceDto updateItemPlaceDto) => await Post<ItemDetailDto>(updateItemPlaceDto, "UpdateItemPlace");

        public async Task<ItemDetailDto> UpdateItemPlaceExternal(UpdateItemPlaceExternalDto updateItemPlaceDto) =>
            await Post<ItemDetailDto>(updateItemPlaceDto, "UpdateItemPlaceExternal");

        public async Task<ItemDetailDto> UpdateItemGeoCoordinates(UpdateItemGeoCoordinatesDto updateDto) =>
            await Post<ItemDetailDto>(updateDto, "UpdateItemGeoCoordinates");

        public async Task<ItemDetailDto> UpdateItemQuantity(UpdateItemQuantityDto dto) => await Post<ItemDetailDto>(dto, "UpdateItemQuantity");

        public async Task<ItemDetailDto> UpdateItemMultiplier(UpdateItemMultiplierDto dto) => await Post<ItemDetailDto>(dto, "UpdateItemMultiplier");

        /// <summary>
        /// Consumption and restoration return their own result DTOs rather than an item detail.
        /// </summary>
        public async Task<ConsumeItemsResultDto> ConsumeItems(ConsumeItemsDto consumeItemsDto) =>
            await Post<ConsumeItemsResultDto>(consumeItemsDto, "ConsumeItems");

        public async Task<RestoreItemsResultDto> RestoreItems(RestoreItemsDto restoreItemsDto) =>
            await Post<RestoreItemsResultDto>(restoreItemsDto, "RestoreItems");

        /// <summary>
        /// Uses the non-generic Post, which yields only a bool and no deserialised body.
        /// </summary>
        public async Task<bool> ClearItems(ClearItemStateDto clearItemsDto) => await Post(clearItemsDto, "ClearItems");

        /// <summary>
        /// The bool comes from the non-generic base Delete. Compare DeleteMedia, which asks for a
        /// body.
        /// </summary>
        public async Task<bool> DeleteItem(Guid itemId) => await Delete($"DeleteItem/{itemId}");

        /// <summary>
        /// deletedOnOrAfter may be null. DeletedSince combines it with the route name to build the
        /// path.
        /// </summary>
        public async Task<List<Guid>> GetDeletedItems(long? deletedOnOrAfter) =>
            await Get<List<Guid>>(DeletedSince("GetDeletedItems", deletedOnOrAfter));

        public async Task<bool> AddItemEventRecord(AddEventRecordDto addDto) => await Post(addDto, "AddItemEventRecord");

        /// <summary>
        /// The comparison is sent by its enum member name, e.g. the default sends "Equal".
        /// </summary>
        public async Task<List<ItemDetailDto>> GetItemsWithProperty(string propertyName, string propertyValue, ComparisonType comparison = ComparisonType.Equal) =>
            await Get<List<ItemDetailDto>>(WithProperty("GetItemsWithProperty", propertyName, propertyValue, comparison.ToString()));

        public async Task<List<ItemDetailDto>> GetDetailedItems(GetDetailedItemsDto dto) => await Post<List<ItemDetailDto>>(dto, "GetDetailedItems");

        /// <summary>
        /// The stream, file path and metadata DTO go to UploadMediaAsync on the same UploadMedia
        /// route that hyperlinks use.
        /// </summary>
        public async Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto) =>
            await UploadMediaAsync(mediaDto, inputStream, fullFilePath, "UploadMedia");

        /// <summary>
        /// Differs from a file upload only by passing null for both the stream and the file path.
        /// </summary>
        public async Task<bool> UploadHyperlink(UploadMediaDto mediaDto) => await UploadMediaAsync(mediaDto, null, null, "UploadMedia");

        /// <summary>
        /// The generic Delete is used here, so the updated item detail is returned rather than a
        /// bool.
        /// </summary>
        public async Task<ItemDetailDto> DeleteMedia(Guid itemId, Guid mediaId) => await Delete<ItemDetailDto>($"DeleteMedia/{itemId}/{mediaId}");

        /// <summary>
        /// Posts a null body. Both ids travel in the route, the item id first and then the media
        /// id.
        /// </summary>
        public async Task<ItemDetailDto> MakePrimaryImage(Guid itemId, Guid mediaId) =>
            await Post<ItemDetailDto>(null, $"SetPrimaryImage/{itemId}/{mediaId}");

        /// <summary>
        /// Reads the raw response body first, so the exception surfaces when the task is awaited.
        /// Its message is url, payload and body separated by " -- ".
        /// </summary>
        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            throw new ItemRepoException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        /// <summary>
        /// Synchronous throw: the caller sees the ItemRepoException at the call, before any Task
        /// exists.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            throw new ItemRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
