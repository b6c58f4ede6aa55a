/*
 * Client for the person endpoints. It covers paged queries with continuations, reads, creation,
 * updates of details, tag and place, deletion and listing deleted ids. It also handles event
 * records, which are added and queried per person, plus property look-ups and media. Each method
 * only chooses a relative route and the DTO to send, relying on the inherited Get, Post, Delete
 * and UploadMediaAsync. The constructor wires a new SimpleHttpTransferer and the Api/Persons name
 * into WebRepo, and both Handle overrides throw PersonRepoException.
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
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Web repository for persons (Api/Persons). Server refusals become PersonRepoExceptions.
    /// </summary>
    public class PersonRepo : WebRepo, IPersonRepo
    {
        private const string ServiceName = "Api/Persons";

        /// <summary>
        /// Every repository instance gets its own SimpleHttpTransferer built from the injected
        /// factory and config.
        /// </summary>
        public PersonRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig, serverLocationService, serialiser, ServiceName)
        {
        }

        /// <summary>
        /// The typed and continuation queries all resolve to this call with the GetFilteredPersons
        /// route.
        /// </summary>
        public async Task<PageResult<PersonSummaryDto>> QueryPersons(string oDataQueryOptions = null) =>
            await Get<PageResult<PersonSummaryDto>>(WithODataOptions("GetFilteredPersons", oDataQueryOptions));

        public async Task<PageResult<PersonSummaryDto>> QueryPersons(IRestQuery<PersonSummaryDto> query) =>
            await QueryPersons(query.AsRestQuery());

        /// <summary>
        /// A null page from the server gives null here instead of a query result. Otherwise the
        /// original query is handed to AsQueryResult.
        /// </summary>
        public async Task<IQueryResult<PersonSummaryDto>> QueryPersonsContinuation(IRestQuery<PersonSummaryDto> query) =>
            (await QueryPersons(query.AsRestQuery()))?.AsQueryResult(query);

        public async Task<PersonDetailDto> GetPersonById(Guid id) => await Get<PersonDetailDto>($"GetPerson/{id}");

        public async Task<PersonDetailDto> CreatePerson(AddPersonDto addDto) => await Post<PersonDetailDto>(addDto, "CreatePerson");

        public async Task<PersonDetailDto> UpdatePerson(UpdatePersonDto updateDto) => await Post<PersonDetailDto>(updateDto, "UpdatePerson");

        public async Task<PersonDetailDto> UpdatePersonTag(UpdatePersonTagDto updateDto) => await Post<PersonDetailDto>(updateDto, "UpdatePersonTag");

        public async Task<PersonDetailDto> UpdatePersonPlace(UpdatePersonPlaceDto updateDto) => await Post<PersonDetailDto>(updateDto, "UpdatePersonPlace");

        /// <summary>
        /// Returns only the base Delete's bool, with no person detail.
        /// </summary>
        public async Task<bool> DeletePerson(Guid id) => await Delete($"DeletePerson/{id}");

        /// <summary>
        /// A null cut-off is allowed. DeletedSince turns it and the route name into the request
        /// path.
        /// </summary>
        public async Task<List<Guid>> GetDeletedPersons(long? deletedOnOrAfter) =>
            await Get<List<Guid>>(DeletedSince("GetDeletedPersons", deletedOnOrAfter));

        public async Task<bool> AddPersonEventRecord(AddEventRecordDto addDto) => await Post(addDto, "AddPersonEventRecord");

        /// <summary>
        /// Deserialises into List but exposes IList. Unlike the item look-up, no comparison
        /// argument is sent, so WithProperty receives only the name and value.
        /// </summary>
        public async Task<IList<PersonDetailDto>> GetPersonsWithProperty(string propertyName, string propertyValue) =>
            await Get<List<PersonDetailDto>>(WithProperty("GetPersonsWithProperty", propertyName, propertyValue));

        public async Task<List<PersonDetailDto>> GetDetailedPersons(GetDetailedPersonsDto dto) => await Post<List<PersonDetailDto>>(dto, "GetDetailedPersons");

        /// <summary>
        /// The person id is embedded in the route string, e.g. GetFilteredPersonEventRecords/{id},
        /// before WithODataOptions adds the options.
        /// </summary>
        public async Task<PageResult<EventRecordSummaryDto>> QueryPersonEventRecords(Guid id, string oDataQueryOptions = null) =>
            await Get<PageResult<EventRecordSummaryDto>>(WithODataOptions($"GetFilteredPersonEventRecords/{id}", oDataQueryOptions));

        /// <summary>
        /// Converts the typed query with AsRestQuery and reuses the string overload for the same
        /// person id.
        /// </summary>
        public async Task<PageResult<EventRecordSummaryDto>> QueryPersonEventRecords(Guid id, IRestQuery<EventRecordSummaryDto> query) =>
            await QueryPersonEventRecords(id, query.AsRestQuery());

        /// <summary>
        /// Same null rule as the other continuations: a null page yields null.
        /// </summary>
        public async Task<IQueryResult<EventRecordSummaryDto>> QueryPersonEventRecordsContinuation(Guid id, IRestQuery<EventRecordSummaryDto> query) =>
            (await QueryPersonEventRecords(id, query.AsRestQuery()))?.AsQueryResult(query);

        public async Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto) =>
            await UploadMediaAsync(mediaDto, inputStream, fullFilePath, "UploadMedia");

        /// <summary>
        /// Same UploadMedia route as file uploads, with a null stream and a null file path.
        /// </summary>
        public async Task<bool> UploadHyperlink(UploadMediaDto mediaDto) => await UploadMediaAsync(mediaDto, null, null, "UploadMedia");

        /// <summary>
        /// The generic Delete returns the person detail. The first id precedes the media id in the
        /// route.
        /// </summary>
        public async Task<PersonDetailDto> DeleteMedia(Guid itemId, Guid mediaId) => await Delete<PersonDetailDto>($"DeleteMedia/{itemId}/{mediaId}");

        /// <summary>
        /// Posts a null body. Both ids are carried only in the route.
        /// </summary>
        public async Task<PersonDetailDto> MakePrimaryImage(Guid itemId, Guid mediaId) =>
            await Post<PersonDetailDto>(null, $"SetPrimaryImage/{itemId}/{mediaId}");

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // Response text is read first, so the PersonRepoException comes out of the awaited
            // task. Its message is url, payload and body joined by " -- ".
            throw new PersonRepoException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // Thrown synchronously at the call because this override is not async.
            throw new PersonRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
