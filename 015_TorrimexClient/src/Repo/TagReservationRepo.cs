/*
 * Reserves tags against a SKU on the tag reservation service. ReserveTagsForSku builds a URL from
 * the SKU id and quantity and issues a GET. Failures are rethrown as TagReservationRepoException
 * by the two Handle overrides. Construction gives each instance its own SimpleHttpTransferer and
 * passes TagReservationUri.ServiceName to WebRepo.
 */
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Dto.TagReservation;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torrimex.Client.Repo
{
    public class TagReservationRepo : WebRepo, ITagReservationRepo
    {
        public TagReservationRepo(
            IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser)
            : base(authenticationRepo,
                  onlineConnectivityService,
                  new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory),
                  transferAuthorisedConfig,
                  serverLocationService,
                  serialiser,
                  TagReservationUri.ServiceName)
        {
        }

        public async Task<TagReservationDto> ReserveTagsForSku(Guid skuId, int quantity)
        {
            // The reservation is requested with a GET, and both the SKU id and the quantity travel
            // in the URL rather than in a body.
            var url = TagReservationUri.ReserveBySku(skuId, quantity);
            var result = await Get<TagReservationDto>(url);
            return result;
        }

        /// <summary>
        /// This override always throws, and since it is not async the exception is raised
        /// synchronously.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            throw new TagReservationRepoException(serverMessages, statusCode, url, payload);
        }

        public override async Task Handle(HttpResponseMessage response, string url, string payload)
        {
            // The message is built as "url -- payload -- server body", so the exception text shows
            // the request alongside the raw response.
            var serverMessage = await GetResponseString(response);
            var message = $"{url} -- {payload} -- {serverMessage}";
            throw new TagReservationRepoException(message);
        }
    }
}
