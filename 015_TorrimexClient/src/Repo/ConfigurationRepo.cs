namespace Torrimex.Client.Repo
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Contract.Config;
    using Contract.Http;
    using Contract.Repo;
    using Contract.Service;
    using Exceptions;
    using Model;
    using Model.Dto.Configuration;
    using Model.Dto.SystemEventSubscriptions;
    using Model.Query;
    using Model.RelativeUri;
    using Model.Responses;
    using Melvetor.Squid.Contract.Services;

    /// <summary>
    /// Represents a repository that interfaces with the Torrimex server's Configurations endpoint.
    /// </summary>
    /// <seealso cref="WebRepo" />
    /// <seealso cref="IConfigurationRepo" />
    public class ConfigurationRepo : WebRepo, IConfigurationRepo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationRepo"/> class.
        /// </summary>
        /// <param name="authenticationRepo">The authentication repo.</param>
        /// <param name="onlineConnectivityService">The online connectivity service.</param>
        /// <param name="httpClientHandlerFactory">The HTTP client handler factory.</param>
        /// <param name="transferAuthorisedConfig">The transfer authorised configuration.</param>
        /// <param name="serverLocationService">The server location service.</param>
        /// <param name="serialiser">The serialiser.</param>
        public ConfigurationRepo(
            IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser
            )
            : base(
                  authenticationRepo,
                  onlineConnectivityService,
                  new SimpleHttpTransferer(
                      onlineConnectivityService,
                      httpClientHandlerFactory
                      ),
                  transferAuthorisedConfig,
                  serverLocationService,
                  serialiser,
                  ConfigurationUri.ServiceName
                  )
        {
        }

        /// <summary>
        /// Gets the configurations.
        /// </summary>
        /// <returns></returns>
        public async Task<ConfigurationDto> GetConfigurations()
        {
            // build url
            string url = ConfigurationUri.GetConfigurations;

            // get and return the configurations
            return await Get<ConfigurationDto>(url);
        }

        /// <summary>
        /// Gets the customisations.
        /// </summary>
        /// <returns></returns>
        public async Task<CustomisationsDto> GetCustomisations()
        {
            // build url
            string url = ConfigurationUri.GetCustomisations;

            // get and return the List
            return await Get<CustomisationsDto>(url);
        }

        /// <summary>
        /// Queries the event subscriptions.
        /// </summary>
        /// <param name="oDataQueryOptions">The o data query options.</param>
        /// <returns>
        /// Service response to the query
        /// </returns>
        public async Task<PageResult<SystemEventSubscriptionSummaryDto>> QueryEventSubscriptions(string oDataQueryOptions = null)
        {
            // The URL starts from the fixed event-subscription query path; null or empty options
            // leave it unchanged before the count check.
            string url = ConfigurationUri.GetFilteredEventSubscriptions;
            // Options may arrive with or without a leading '?', and both forms are accepted here
            // so the query string never ends up with a doubled or missing separator.
            if (!String.IsNullOrEmpty(oDataQueryOptions))
            {
                //  starts with not equal
                if (oDataQueryOptions[0] != '?')
                {
                    // For example "$top=10" becomes "...?$top=10", while "?$top=10" is appended as
                    // is.
                    url += "?";
                }
                // The options are appended verbatim, with no encoding or validation, so the caller
                // must supply a well-formed OData query string.
                url += oDataQueryOptions;
            }

            //  must always get total for event subscriptions
            if (!url.Contains("$count"))
            {
                // A '?' already in the URL means a query string exists, so the count must be
                // joined with '&' rather than opening a second '?'.
                if (url.Contains("?"))
                {
                    // For example "...?$top=10" becomes "...?$top=10&$count=true".
                    url += "&$count=true";
                }
                else
                {
                    // With no options at all the URL becomes "...?$count=true", so a bare call
                    // still asks the server for the total.
                    url += "?$count=true";
                }
            }

            // The result is a page plus the total count; the check only looks for "$count"
            // anywhere in the URL, so a caller-supplied "$count=false" is kept and not overridden.
            return await Get<PageResult<SystemEventSubscriptionSummaryDto>>(url);
        }

        /// <inheritdoc cref="IConfigurationRepo"/>
        public async Task<PageResult<SystemEventSubscriptionSummaryDto>> QueryEventSubscriptions(IRestQuery<SystemEventSubscriptionSummaryDto> query)
        {
            // The structured query is flattened to its OData string, so it gets the same '?'
            // handling and forced count as a raw string.
            return await QueryEventSubscriptions(query.AsRestQuery());
        }

        /// <inheritdoc cref="IConfigurationRepo"/>
        public async Task<IQueryResult<SystemEventSubscriptionSummaryDto>> QueryEventSubscriptionsContinuation(IRestQuery<SystemEventSubscriptionSummaryDto> query)
        {
            // The page is wrapped with the original query so a caller can continue paging from
            // where this result ends.
            return (await QueryEventSubscriptions(query.AsRestQuery())).AsQueryResult(query);
        }

        /// <summary>
        /// Gets the specified event subscription details.
        /// </summary>
        /// <param name="id">Event subscription id.</param>
        /// <returns>
        /// Event subscription Details
        /// </returns>
        /// <exception cref="ConfigurationRepoException">
        /// Exception if the http call to API is not successful.
        /// </exception>
        public async Task<SystemEventSubscriptionDetailDto> GetEventSubscriptionById(Guid id)
        {
            // build url
            string url = ConfigurationUri.GetEventSubscription(id);

            // get and return the json
            return await Get<SystemEventSubscriptionDetailDto>(url);
        }

        /// <summary>
        /// Gets the event subscriptions for logged in user.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="ConfigurationRepoException">
        /// Exception if the http call to API is not successful.
        /// </exception>
        public async Task<List<SystemEventSubscriptionDetailDto>> GetEventSubscriptionsForLoggedInUser()
        {
            // build url
            string url = ConfigurationUri.GetUserEventSubscriptions;

            // get and return the json
            return await Get<List<SystemEventSubscriptionDetailDto>>(url);
        }

        /// <summary>
        /// Gets the event subscriptions for logged in agent.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="ConfigurationRepoException">
        /// Exception if the http call to API is not successful.
        /// </exception>
        public async Task<List<SystemEventSubscriptionDetailDto>> GetEventSubscriptionsForLoggedInAgent()
        {
            // build url
            string url = ConfigurationUri.GetAgentEventSubscriptions;

            // get and return the json
            return await Get<List<SystemEventSubscriptionDetailDto>>(url);
        }

        /// <summary>
        /// Adds the event subscription.
        /// </summary>
        /// <param name="addDto">The add dto.</param>
        /// <returns>Event subscription added</returns>
        /// <exception cref="ConfigurationRepoException">
        /// Exception if the http call to API is not successful.
        /// </exception>
        public async Task<SystemEventSubscriptionDetailDto> AddEventSubscription(AddSystemEventSubscriptionDto addDto)
        {
            // build url
            string url = ConfigurationUri.AddEventSubscription;

            // get and return the json
            return await Post<SystemEventSubscriptionDetailDto>(addDto, url);
        }

        /// <summary>
        /// Deletes the specified event subscription.
        /// </summary>
        /// <param name="id">Event subscription id.</param>
        /// <returns></returns>
        /// <exception cref="ConfigurationRepoException">
        /// Exception if the http call to API is not successful.
        /// </exception>
        public async Task<bool> DeleteEventSubscription(Guid id)
        {
            // build url
            string url = ConfigurationUri.DeleteEventSubscription(id);

            // delete
            return await Delete(url);
        }

        /// <inheritdoc cref="WebRepo.Handle"/>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // This overload receives messages the server has already parsed; it always throws, so
            // the returned Task is never produced and the base class's failure path always ends in
            // a ConfigurationRepoException.
            throw new ConfigurationRepoException(serverMessages, statusCode, url, payload);
        }

        /// <inheritdoc cref="WebRepo.Handle(HttpResponseMessage, string, string)"/>
        public override async Task Handle(HttpResponseMessage response, string url, string payload)
        {
            // The raw reply body is read before throwing so the exception text can carry the
            // server's reply.
            string byteResponse = await GetResponseString(response);
            // The message has the form "url -- payload -- reply", so all three pieces survive into
            // logs even when the reply could not be parsed into server messages.
            throw new ConfigurationRepoException($"{url} -- {payload} -- {byteResponse}");
        }
    }
}
