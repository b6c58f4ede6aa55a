using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.ErrorHandlers;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.EntityEventRecords;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Repository for event types and event records on the service named by
    /// EventRecordUri.ServiceName. Server errors are raised as EventRecordRepoException by the two
    /// Handle overrides below.
    /// </summary>
    public class EventRecordRepo : WebRepo, IEventRecordRepo
    {
        /// <summary>
        /// It builds its own SimpleHttpTransferer from the connectivity service and the handler
        /// factory, so requests go through whatever handler that factory returns.
        /// </summary>
        public EventRecordRepo(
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
                EventRecordUri.ServiceName)
        {
        }

        #region Event Types

        /// <summary>
        /// Gets the event types
        /// </summary>
        /// <param name="oDataQueryOptions">oData query options</param>
        /// <returns></returns>
        public async Task<PageResult<EventTypeSummaryDto>> QueryEventTypes(
            string oDataQueryOptions = null)
        {
            // A null query string, the default, is passed straight to ApplyOdataQueryOptions.
            var result = await Get<PageResult<EventTypeSummaryDto>>(
                EventRecordUri.GetEventTypes.ApplyOdataQueryOptions(oDataQueryOptions));
            return result;
        }

        /// <summary>
        /// Gets the event types
        /// </summary>
        /// <param name="query">The IRestQuery</param>
        /// <returns></returns>
        public async Task<PageResult<EventTypeSummaryDto>> QueryEventTypes(
            IRestQuery<EventTypeSummaryDto> query)
        {
            // The typed query is turned into its OData string and passed to the string overload,
            // so both overloads build the same URL.
            var result = await QueryEventTypes(query.AsRestQuery());
            return result;
        }

        /// <summary>
        /// Gets the event types
        /// </summary>
        /// <param name="query">The IRestQuery</param>
        /// <returns></returns>
        public async Task<IQueryResult<EventTypeSummaryDto>> QueryEventTypesContinuation(
            IRestQuery<EventTypeSummaryDto> query)
        {
            // This sends the same request as QueryEventTypes. The page is then paired with the
            // query that produced it, giving the continuation form of the result.
            var result = await QueryEventTypes(query.AsRestQuery());
            return result.AsQueryResult(query);
        }

        /// <summary>
        /// Gets a single event type by id
        /// </summary>
        /// <param name="id">Guid id</param>
        /// <returns>EventType</returns>
        public async Task<EventTypeDetailDto> GetEventTypeById(Guid id)
        {
            var getUrl = EventRecordUri.GetEventType(id);
            var eventType = await Get<EventTypeDetailDto>(getUrl);
            return eventType;
        }

        /// <summary>
        /// Creates an event type
        /// </summary>
        /// <param name="addDto">Event type to add</param>
        /// <returns></returns>
        public async Task<EventTypeDetailDto> CreateEventType(AddEventTypeDto addDto)
        {
            var getUrl = EventRecordUri.CreateEventType;
            // Create is a POST to its own URI, and so is update.
            EventTypeDetailDto created = await Post<EventTypeDetailDto>(addDto, getUrl);
            return created;
        }

        /// <summary>
        /// Updates an event type
        /// </summary>
        /// <param name="dto">Event type to update</param>
        /// <returns></returns>
        public async Task<EventTypeDetailDto> UpdateEventType(UpdateEventTypeDto dto)
        {
            var getUrl = EventRecordUri.UpdateEventType;
            // Update is also a POST, to a URI separate from the one create uses, not a PUT.
            EventTypeDetailDto updated = await Post<EventTypeDetailDto>(dto, getUrl);
            return updated;
        }

        /// <summary>
        /// Deletes an event type
        /// </summary>
        /// <param name="id">Guid id</param>
        /// <returns>bool delete result</returns>
        public async Task<bool> DeleteEventType(Guid id)
        {
            var getUrl = EventRecordUri.DeleteEventType(id);
            // The bool comes directly from the base Delete call.
            var success = await Delete(getUrl);
            return success;
        }

        #endregion

        #region EventRecords (action logs)

        /// <summary>
        /// Queries event records.
        /// </summary>
        /// <param name="oDataQueryOptions">oData query options</param>
        /// <returns></returns>
        public async Task<PageResult<EventRecordSummaryDto>> QueryEventRecords(
            string oDataQueryOptions = null)
        {
            var result = await Get<PageResult<EventRecordSummaryDto>>(
                EventRecordUri.GetEventRecords.ApplyOdataQueryOptions(oDataQueryOptions)
            );
            return result;
        }

        /// <summary>
        /// Queries event records.
        /// </summary>
        /// <param name="query">The IRestQuery</param>
        /// <returns></returns>
        public async Task<PageResult<EventRecordSummaryDto>> QueryEventRecords(
            IRestQuery<EventRecordSummaryDto> query)
        {
            // This delegates to the string overload, so typed and raw queries share one request
            // path.
            var result = await QueryEventRecords(query.AsRestQuery());
            return result;
        }

        /// <summary>
        /// Queries event records, with continuation options.
        /// </summary>
        /// <param name="query">The IRestQuery</param>
        /// <returns></returns>
        public async Task<IQueryResult<EventRecordSummaryDto>> QueryEventRecordsContinuation(
            IRestQuery<EventRecordSummaryDto> query)
        {
            // The page is wrapped together with the original query so the result carries its
            // continuation.
            var result = await QueryEventRecords(query.AsRestQuery());
            return result.AsQueryResult(query);
        }

        /// <summary>
        /// Deletes an event record
        /// </summary>
        /// <param name="id">Guid id</param>
        /// <returns>bool delete result</returns>
        public async Task<bool> DeleteEventRecord(Guid id)
        {
            var getUrl = EventRecordUri.DeleteEventRecord(id);
            var success = await Delete(getUrl);
            return success;
        }

        /// <summary>
        /// Gets an event record by Id.
        /// </summary>
        /// <param name="id">Guid of the event record to get</param>
        public async Task<EventRecordDetailDto> GetEventRecordById(Guid id)
        {
            var getUrl = EventRecordUri.GetEventRecord(id);
            var eventRecord = await Get<EventRecordDetailDto>(getUrl);
            return eventRecord;
        }

        #endregion

        #region WebRepo
        /// <summary>
        /// Handles EventRecord error responses
        /// </summary>
        /// <param name="responseMessage">HTTP response</param>
        /// <param name="url">The URL used for the request</param>
        /// <param name="payload">The payload posted.</param>
        public override async Task Handle(
            HttpResponseMessage responseMessage, string url, string payload)
        {
            // The response body is read before throwing so the message holds the URL, the payload
            // and the server text, joined by " -- ".
            var responseContent = await GetResponseString(responseMessage);
            throw new EventRecordRepoException($"{url} -- {payload} -- {responseContent}");
        }

        /// <summary>
        /// This overload receives the server's reply already parsed into CustomResponseMessage
        /// items. They are handed on with the status code inside the exception.
        /// </summary>
        public override Task Handle(
            IEnumerable<CustomResponseMessage> serverMessages,
            HttpStatusCode statusCode,
            string url, string payload)
        {
            // This always throws, so the Task return type is never produced.
            throw new EventRecordRepoException(serverMessages, statusCode, url, payload);
        }
        #endregion

    }
}
