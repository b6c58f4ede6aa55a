/*
 * Client for the collection service. Each method builds a relative URL from CollectionUri and
 * sends it through the inherited Get, Post, Delete or Download helper, returning the deserialised
 * result. Query methods take a raw OData string, or an IRestQuery turned into one, and add
 * $count=true unless the URL already mentions $count, so the page result can carry a total.
 * Create, update, complete and lookups that need a body are sent as POSTs. Both error handlers
 * turn a failed exchange into a CollectionRepoException.
 */
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Query;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Unlike ClusterCachedRepo, this class derives from WebRepo directly, so failed posts are not
    /// queued for a retry.
    /// </summary>
    public class CollectionRepo : WebRepo, ICollectionRepo
    {
        //Collection related methods
        #region Collection Methods

        public CollectionRepo(
            IAuthenticationRepo authenticationRepo,
            Contract.Service.ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser) :
            base(
                authenticationRepo,
                onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory),
                transferAuthorisedConfig,
                serverLocationService,
                serialiser,
                CollectionUri.ServiceName)
        {
        }

        /// <summary>
        ///     Returns a basic summary of collections
        /// </summary>
        /// <param name="oDataQueryOptions">OData query e.g., orderBy=Status%20and%20Name%20desc</param>
        public async Task<PageResult<CollectionSummaryDto>> QueryCollections(string oDataQueryOptions = null)
        {
            // For example, options "$top=10" become GetCollections + "?$top=10" and then
            // "&$count=true". With no options, "?$count=true" is added only if the base URL has no
            // '?'.
            string url = CollectionUri.GetCollections;

            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                // A leading '?' is accepted, so callers may pass "?$top=10" or "$top=10". No other
                // leading separator is checked.
                if (oDataQueryOptions[0] != '?')
                    url += "?";
                url += oDataQueryOptions;
            }

            // The else pairs with the inner if, so when $count already appears (say
            // "$count=false") nothing is added and the caller's value is kept. Otherwise '&' or
            // '?' is chosen by whether a query string already exists.
            if (!url.Contains("$count"))
                if (url.Contains("?"))
                    url += "&$count=true";
                else
                    url += "?$count=true";

            var response = await Get<PageResult<CollectionSummaryDto>>(url);

            return response;
        }

        public async Task<PageResult<CollectionSummaryDto>> QueryCollections(IRestQuery<CollectionSummaryDto> query)
        {
            // Renders the query to its OData string and delegates, so the same separator and count
            // rules apply.
            var result = await QueryCollections(query.AsRestQuery());

            return result;
        }


        public async Task<IQueryResult<CollectionSummaryDto>> QueryCollectionsContinuation(IRestQuery<CollectionSummaryDto> query)
        {
            // Sends the same request as QueryCollections(IRestQuery), then wraps the page together
            // with the original query.
            var result = await QueryCollections(query.AsRestQuery());

            return result.AsQueryResult(query);
        }


        /// <summary>
        ///     Returns a detailed
        /// </summary>
        /// <param name="oDataQueryOptions">OData query e.g., orderBy=Status%20and%20Name%20desc</param>
        public async Task<PageResult<CollectionDetailDto>> QueryDetailCollections(string oDataQueryOptions = null)
        {
            string url = CollectionUri.GetDetailCollections;

            // Builds the URL the same way as QueryCollections, but against the detail endpoint.
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                if (oDataQueryOptions[0] != '?')
                    url += "?";
                url += oDataQueryOptions;
            }

            if (!url.Contains("$count"))
                if (url.Contains("?"))
                    url += "&$count=true";
                else
                    url += "?$count=true";

            var response = await Get<PageResult<CollectionDetailDto>>(url);

            return response;
        }

        public async Task<PageResult<CollectionDetailDto>> QueryDetailCollections(IRestQuery<CollectionDetailDto> query)
        {
            var result = await QueryDetailCollections(query.AsRestQuery());

            return result;
        }


        public async Task<IQueryResult<CollectionDetailDto>> QueryDetailCollectionsContinuation(IRestQuery<CollectionDetailDto> query)
        {
            var result = await QueryDetailCollections(query.AsRestQuery());

            return result.AsQueryResult(query);
        }


        /// <summary>
        ///     Creates a new collection from the given CreationDto
        /// </summary>
        public async Task<CollectionDetailDto> CreateCollection(AddCollectionDto addDto)
        {
            var url = CollectionUri.CreateCollection;
            var response = await Post<CollectionDetailDto>(addDto, url);
            return response;
        }

        public async Task<List<CollectionDetailDto>> GetDetailedCollections(GetDetailedCollectionsDto dto)
        {
            var url = CollectionUri.GetDetailedCollections;
            // A read sent as a POST, so the selection criteria travel in the request body.
            var response = await Post<List<CollectionDetailDto>>(dto, url);
            return response;
        }

        public async Task<List<CollectionDetailDto>> GetEntitiesDetailedCollections(GetEntitiesCollectionsDto dto)
        {
            var url = CollectionUri.GetEntitiesDetailedCollections;
            // Also a read sent as a POST, here selecting collections by the entities described in
            // the body.
            var response = await Post<List<CollectionDetailDto>>(dto, url);
            return response;
        }

        /// <summary>
        ///     Update an existing Collection with the given UpdateDto
        /// </summary>
        /// <param name="updateDto">Object containing the relevant data need to update the Collection.</param>
        /// <returns>Updated Collection Data Transfer Object</returns>
        public async Task<CollectionDetailDto> UpdateCollection(UpdateCollectionDto updateDto)
        {
            var url = CollectionUri.UpdateCollection;
            var response = await Post<CollectionDetailDto>(updateDto, url);
            return response;
        }

        public async Task<CollectionDetailDto> CompleteCollection(CompleteCollectionDto dto)
        {
            string url = CollectionUri.CompleteCollection;
            CollectionDetailDto response = await Post<CollectionDetailDto>(dto, url);
            return response;
        }

        /// <summary>
        ///     Gets a Collection by the specified Id.
        /// </summary>
        /// <param name="id">Id of the Collection to be retrieved.</param>
        /// <returns>Collection found by Id.</returns>
        public async Task<CollectionDetailDto> GetCollectionById(Guid id)
        {
            var url = CollectionUri.GetCollection(id);
            var response = await Get<CollectionDetailDto>(url);
            return response;
        }


        /// <summary>
        /// Gets an advanced collection by the specified Id.
        /// </summary>
        /// <param name="id">Id of the Collection to be retrieved.</param>
        /// <returns>Collection found by Id.</returns>
        public async Task<CollectionAdvancedDetailDto> GetAdvancedCollectionById(Guid id)
        {
            var url = CollectionUri.GetAdvancedCollection(id);
            var response = await Get<CollectionAdvancedDetailDto>(url);

            return response;
        }


        public async Task<IList<CollectionDetailDto>> GetCollectionsWithProperty(GetCollectionWithPropertyDto dto)
        {
            string url = CollectionUri.GetCollectionsWithProperty;

            // This overload sends its criteria as a POST body, while the string overload below
            // encodes them into a GET URL.
            var collectionsDetail = await Post<List<CollectionDetailDto>>(dto, url);

            return collectionsDetail;
        }

        public async Task<IList<CollectionDetailDto>> GetCollectionsWithProperty(string propertyName, string propertyValue, string mappedPropertyName = null)
        {
            // mappedPropertyName is optional and is passed to the URI builder even when null.
            var url = CollectionUri.GetCollectionsWithProperty2(propertyName, propertyValue, mappedPropertyName);

            var response = await Get<List<CollectionDetailDto>>(url);

            return response;
        }


        /// <summary>
        ///     Deletes a Collection from the Torrimex system
        /// </summary>
        /// <param name="id">Id of the Collection-of-interest to remove.</param>
        /// <returns>True - If the remove operation was successful, otherwise False</returns>
        public async Task<bool> Delete(Guid id)
        {
            string url = CollectionUri.DeleteCollection(id);
            // The string argument resolves to the inherited Delete(string), not back to this
            // Delete(Guid), so the call does not recurse.
            bool response = await Delete(url);
            return response;
        }


        public async Task<bool> GetCollectionConNote(Guid id, string filePath, string fileName = "")
        {
            string url = CollectionUri.GetCollectionConNote(id);
            // filePath and fileName go to the inherited Download unchanged, and the empty default
            // for fileName is forwarded as it is.
            bool response = await Download(filePath, fileName, url);

            return response;
        }


        public async Task<List<Guid>> GetDeletedCollections(long? deletedOnOrAfter)
        {
            // A null deletedOnOrAfter is passed to the URI builder unchanged.
            string url = CollectionUri.GetDeletedCollections(deletedOnOrAfter);
            List<Guid> response = await Get<List<Guid>>(url);
            return response;
        }

        public async Task<bool> AddCollectionEventRecord(AddEventRecordDto addDto)
        {
            var url = CollectionUri.AddCollectionEventRecord;
            // The non-generic Post returns only a bool and no response body.
            var response = await Post(addDto, url);

            return response;
        }
        #endregion



        #region Handlers

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // Reads the body first so the message holds the url, payload and server text joined by
            // " -- ".
            string responseString = await GetResponseString(responseMessage);

            throw new CollectionRepoException($"{url} -- {payload} -- {responseString}");
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // Because the method is not async, the throw happens at the call itself instead of
            // through a faulted Task.
            throw new CollectionRepoException(serverMessages, statusCode, url, payload);
        }


        #endregion
    }
}
