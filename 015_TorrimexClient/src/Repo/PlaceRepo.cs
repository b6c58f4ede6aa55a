/*
 * Client for places and two related kinds of data. The first is per-place SKU requirement rows
 * with min/max levels, current counts and allowed variances; the second is place managers. Media
 * is handled too. Unlike the other repositories, routes come from PlaceUri constants and builder
 * methods, including the service name handed to WebRepo; only GetPlacesWithProperty still passes a
 * literal. Every method is a thin call to the inherited Get, Post, Delete or UploadMediaAsync, and
 * both Handle overrides throw PlaceRepoException.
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
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Web repository for places, their required SKU levels and managers (PlaceUri routes).
    /// Server refusals become PlaceRepoExceptions.
    /// </summary>
    public class PlaceRepo : WebRepo, IPlaceRepo
    {
        /// <summary>
        /// PlaceUri.ServiceName takes the place of the private ServiceName constant that the other
        /// repositories keep.
        /// </summary>
        public PlaceRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig, serverLocationService, serialiser, PlaceUri.ServiceName)
        {
        }

        #region Places

        /// <summary>
        /// Both other place queries end here with the PlaceUri.GetPlaces route.
        /// </summary>
        public async Task<PageResult<PlaceSummaryDto>> QueryPlaces(string oDataQueryOptions = null) =>
            await Get<PageResult<PlaceSummaryDto>>(WithODataOptions(PlaceUri.GetPlaces, oDataQueryOptions));

        public async Task<PageResult<PlaceSummaryDto>> QueryPlaces(IRestQuery<PlaceSummaryDto> query) => await QueryPlaces(query.AsRestQuery());

        /// <summary>
        /// When the server returns a null page, the result is null rather than a call to
        /// AsQueryResult.
        /// </summary>
        public async Task<IQueryResult<PlaceSummaryDto>> QueryPlacesContinuation(IRestQuery<PlaceSummaryDto> query) =>
            (await QueryPlaces(query.AsRestQuery()))?.AsQueryResult(query);

        /// <summary>
        /// PlaceUri.GetPlace builds the path from the id instead of an inline interpolated string.
        /// </summary>
        public async Task<PlaceDetailDto> GetPlaceById(Guid id) => await Get<PlaceDetailDto>(PlaceUri.GetPlace(id));

        public async Task<PlaceDetailDto> CreatePlace(AddPlaceDto addPlaceDto) => await Post<PlaceDetailDto>(addPlaceDto, PlaceUri.CreatePlace);

        public async Task<PlaceDetailDto> UpdatePlace(UpdatePlaceDto updateDto) => await Post<PlaceDetailDto>(updateDto, PlaceUri.UpdatePlace);

        public async Task<PlaceDetailDto> UpdatePlaceTag(UpdatePlaceTagDto updateDto) => await Post<PlaceDetailDto>(updateDto, PlaceUri.UpdatePlaceTag);

        public async Task<PlaceDetailDto> UpdatePlaceGeoZone(UpdatePlaceGeoZoneDto updateDto) =>
            await Post<PlaceDetailDto>(updateDto, PlaceUri.UpdatePlaceGeoZone);

        /// <summary>
        /// This method shares the name Delete with the inherited helper. The argument passed below
        /// must remain the route built by PlaceUri.DeletePlace; passing the Guid would make the
        /// method call itself.
        /// </summary>
        public async Task<bool> Delete(Guid placeId) => await Delete(PlaceUri.DeletePlace(placeId));

        /// <summary>
        /// The deleted-places route is built by PlaceUri directly, not by the DeletedSince helper
        /// used in other repositories.
        /// </summary>
        public async Task<List<Guid>> GetDeletedPlaces(long? deletedOnOrAfter) => await Get<List<Guid>>(PlaceUri.GetDeletedPlaces(deletedOnOrAfter));

        public async Task<bool> AddPlaceEventRecord(AddEventRecordDto addDto) => await Post(addDto, PlaceUri.AddPlaceEventRecord);

        /// <summary>
        /// The only literal route in this class. It deserialises into List and returns IList.
        /// </summary>
        public async Task<IList<PlaceDetailDto>> GetPlacesWithProperty(string propertyName, string propertyValue) =>
            await Get<List<PlaceDetailDto>>(WithProperty("GetPlacesWithProperty", propertyName, propertyValue));

        public async Task<List<PlaceDetailDto>> GetDetailedPlaces(GetDetailedPlacesDto dto) => await Post<List<PlaceDetailDto>>(dto, PlaceUri.GetDetailedPlaces);

        #endregion

        #region Required SKU levels

        /// <summary>
        /// Alias that forwards to SetPlaceSkuRequiredItem, so both names post to
        /// PlaceUri.SetPlaceMinMaxLevel.
        /// </summary>
        public async Task<PlaceSkuRequiredItemDto> SetPlaceSkuMinMaxLevel(WritePlaceSkuRequiredItemDto dto) => await SetPlaceSkuRequiredItem(dto);

        public async Task<PlaceSkuRequiredItemDto> SetPlaceSkuRequiredItem(WritePlaceSkuRequiredItemDto dto) =>
            await Post<PlaceSkuRequiredItemDto>(dto, PlaceUri.SetPlaceMinMaxLevel);

        /// <summary>
        /// Single removal sends the id in the route with Delete. The bulk removal below posts a DTO
        /// instead.
        /// </summary>
        public async Task<bool> DeleteSkuPlaceRequiredItem(Guid id) => await Delete(PlaceUri.DeletePlaceRequiredItem(id));

        /// <summary>
        /// Set and Adjust use separate routes and separate DTO types.
        /// </summary>
        public async Task<PlaceSkuRequiredItemDto> SetPlaceSkuCurrentCount(SetPlaceSkuCurrentCountDto dto) =>
            await Post<PlaceSkuRequiredItemDto>(dto, PlaceUri.SetPlaceSkuCurrentCount);

        /// <summary>
        /// Each bulk variant has its own route. It deserialises into List and exposes IList.
        /// </summary>
        public async Task<IList<PlaceSkuRequiredItemDto>> BulkSetPlaceSkuCurrentCount(BulkSetPlaceSkuCurrentCountDto dto) =>
            await Post<List<PlaceSkuRequiredItemDto>>(dto, PlaceUri.BulkSetPlaceSkuCurrentCount);

        public async Task<PlaceSkuRequiredItemDto> AdjustPlaceSkuCurrentCount(AdjustPlaceSkuCurrentCountDto dto) =>
            await Post<PlaceSkuRequiredItemDto>(dto, PlaceUri.AdjustPlaceSkuCurrentCount);

        public async Task<IList<PlaceSkuRequiredItemDto>> BulkAdjustPlaceSkuCurrentCount(BulkAdjustPlaceSkuCurrentCountDto dto) =>
            await Post<List<PlaceSkuRequiredItemDto>>(dto, PlaceUri.BulkAdjustPlaceSkuCurrentCount);

        public async Task<PlaceSkuRequiredItemDto> SetPlaceSkuAllowedVariance(SetPlaceSkuAllowedVarianceDto dto) =>
            await Post<PlaceSkuRequiredItemDto>(dto, PlaceUri.SetPlaceSkuAllowedVariance);

        public async Task<IList<PlaceSkuRequiredItemDto>> BulkSetPlaceSkuAllowedVariance(BulkSetPlaceSkuAllowedVarianceDto dto) =>
            await Post<List<PlaceSkuRequiredItemDto>>(dto, PlaceUri.BulkSetPlaceSkuAllowedVariance);

        /// <summary>
        /// Bulk deletion of required items goes through the non-generic Post, returning only a
        /// bool.
        /// </summary>
        public async Task<bool> BulkDeletePlaceSkuRequiredItems(BulkDeletePlaceSkuRequiredItemDto dto) =>
            await Post(dto, PlaceUri.BulkDeletePlaceSkuRequiredItem);

        /// <summary>
        /// Both typed overloads for required items end here with
        /// PlaceUri.GetFilteredPlaceRequiredItems.
        /// </summary>
        public async Task<PageResult<PlaceSkuRequiredItemDto>> QueryPlaceSkuRequiredItems(string oDataQueryOptions = null) =>
            await Get<PageResult<PlaceSkuRequiredItemDto>>(WithODataOptions(PlaceUri.GetFilteredPlaceRequiredItems, oDataQueryOptions));

        public async Task<PageResult<PlaceSkuRequiredItemDto>> QueryPlaceSkuRequiredItems(IRestQuery<PlaceSkuRequiredItemDto> query) =>
            await QueryPlaceSkuRequiredItems(query.AsRestQuery());

        /// <summary>
        /// Returns null when the page is null, otherwise wraps it together with the original query.
        /// </summary>
        public async Task<IQueryResult<PlaceSkuRequiredItemDto>> QueryPlaceSkuRequiredItemsContinuation(IRestQuery<PlaceSkuRequiredItemDto> query) =>
            (await QueryPlaceSkuRequiredItems(query.AsRestQuery()))?.AsQueryResult(query);

        /// <summary>
        /// Unfiltered list of requirement rows for one place, with the place id placed in the route
        /// by PlaceUri.
        /// </summary>
        public async Task<List<PlaceSkuRequiredItemDto>> GetRequiredItemsForPlace(Guid placeId) =>
            await Get<List<PlaceSkuRequiredItemDto>>(PlaceUri.GetRequiredItemsForPlace(placeId));

        #endregion

        #region Managers

        /// <summary>
        /// Managers have only this typed overload, so the option string is built inline here rather
        /// than through a string overload.
        /// </summary>
        public async Task<PageResult<PlaceManagerDto>> QueryPlaceManagers(IRestQuery<PlaceManagerDto> query) =>
            await Get<PageResult<PlaceManagerDto>>(WithODataOptions(PlaceUri.GetPlaceManagers, query.AsRestQuery()));

        /// <summary>
        /// Wraps the single manager in a one-element list, so single and bulk additions share the
        /// AddPlaceManagers route and payload shape.
        /// </summary>
        public async Task<bool> AddPlaceManager(AddPlaceManagerDto placeManagerDto) =>
            await AddPlaceManagers(new List<AddPlaceManagerDto> { placeManagerDto });

        public async Task<bool> AddPlaceManagers(IList<AddPlaceManagerDto> placeManagerDtos) => await Post(placeManagerDtos, PlaceUri.AddPlaceManagers);

        /// <summary>
        /// Single and bulk manager removals are both Posts with bodies, not Delete calls.
        /// </summary>
        public async Task<bool> DeletePlaceManager(DeletePlaceManagerDto dto) => await Post(dto, PlaceUri.DeletePlaceManager);

        public async Task<bool> BulkDeletePlaceManagers(IList<DeletePlaceManagerDto> dtos) => await Post(dtos, PlaceUri.BulkDeletePlaceManagers);

        #endregion

        #region Media

        /// <summary>
        /// Uses PlaceUri.UploadMedia, which is also used by UploadHyperlink.
        /// </summary>
        public async Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto) =>
            await UploadMediaAsync(mediaDto, inputStream, fullFilePath, PlaceUri.UploadMedia);

        /// <summary>
        /// A hyperlink differs from a file upload only by passing null for both the stream and the
        /// path.
        /// </summary>
        public async Task<bool> UploadHyperlink(UploadMediaDto mediaDto) => await UploadMediaAsync(mediaDto, null, null, PlaceUri.UploadMedia);

        /// <summary>
        /// The generic Delete returns the place detail. PlaceUri.DeleteMedia places both ids in the
        /// route.
        /// </summary>
        public async Task<PlaceDetailDto> DeleteMedia(Guid itemId, Guid mediaId) => await Delete<PlaceDetailDto>(PlaceUri.DeleteMedia(itemId, mediaId));

        /// <summary>
        /// Posts a null body. PlaceUri.SetPrimaryImage builds the route from both ids.
        /// </summary>
        public async Task<PlaceDetailDto> MakePrimaryImage(Guid itemId, Guid mediaId) =>
            await Post<PlaceDetailDto>(null, PlaceUri.SetPrimaryImage(itemId, mediaId));

        #endregion

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // Awaits the response text, so the PlaceRepoException is carried by the returned task.
            // Its message is url -- payload -- body.
            throw new PlaceRepoException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // Thrown at the call itself, since this override returns no Task before throwing.
            throw new PlaceRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
