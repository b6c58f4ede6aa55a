/*
 * Wraps the server's customer service: querying pages of customer summaries, reading one customer
 * by id, and creating, updating and deleting customers. Each operation builds a relative address
 * from CustomerUri and calls the matching base WebRepo Get, Post or Delete. Both query overloads
 * that take an IRestQuery render it to an OData options string and funnel into the string version,
 * which applies those options to the customer list address. Both Handle overrides always throw
 * CustomerRepoException, turning either a raw HTTP response or a set of server messages with a
 * status code into one exception type.
 */
namespace Torrimex.Client.Repo
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Contract.Config;
    using Contract.ErrorHandlers;
    using Contract.Http;
    using Contract.Repo;
    using Contract.Service;
    using Exceptions;
    using Model;
    using Model.Dto.Customers;
    using Model.Query;
    using Model.Responses;
    using Model.Uri;
    using Melvetor.Squid.Contract.Services;

    /// <summary>
    /// Repo for handling communications with Customer types
    /// </summary>
    public class CustomerRepo : WebRepo, ICustomerRepo
    {
        /// <summary>
        /// Like the other repos, this builds a fresh SimpleHttpTransferer per instance and hands
        /// CustomerUri.ServiceName to the base.
        /// </summary>
        public CustomerRepo(
            IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser
            ) : base(
                  authenticationRepo,
                  onlineConnectivityService,
                  new SimpleHttpTransferer(
                      onlineConnectivityService,
                      httpClientHandlerFactory
                      ),
                  transferAuthorisedConfig,
                  serverLocationService,
                  serialiser,
                  CustomerUri.ServiceName
                  )
        {
        }

        #region IWebRepoErrorHandler implementation

        /// <summary>
        /// Handles the specified response message.
        /// </summary>
        /// <param name="responseMessage">The response message.</param>
        /// <param name="url">The url.</param>
        /// <param name="payload">The payload.</param>
        /// <exception cref="CustomerRepoException">
        /// </exception>
        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // The body text is read before throwing so the message reads url -- payload -- body.
            string byteResponse = await GetResponseString(responseMessage);
            throw new CustomerRepoException($"{url} -- {payload} -- {byteResponse}");
        }
        #endregion

        public async Task<PageResult<CustomerSummaryDto>> QueryCustomers(string oDataQueryOptions = null)
        {
            // When called without options, the default null is handed to ApplyOdataQueryOptions as
            // it is.
            return
                await Get<PageResult<CustomerSummaryDto>>(CustomerUri.GetCustomers.ApplyOdataQueryOptions(oDataQueryOptions));
        }

        public async Task<PageResult<CustomerSummaryDto>> QueryCustomers(IRestQuery<CustomerSummaryDto> query)
        {
            return await QueryCustomers(query.AsRestQuery());
        }

        public async Task<IQueryResult<CustomerSummaryDto>> QueryCustomersContinuation(IRestQuery<CustomerSummaryDto> query)
        {
            // Runs the same query, then passes the resulting page together with the original query
            // to AsQueryResult.
            return
                (await QueryCustomers(query.AsRestQuery())).AsQueryResult(query);
        }

        /// <summary>
        /// The id is embedded in the address by CustomerUri.GetCustomer.
        /// </summary>
        public async Task<CustomerDetailDto> GetCustomerById(Guid id)
        {
            // build url
            string url = CustomerUri.GetCustomer(id);

            // get the customer
            return await Get<CustomerDetailDto>(url);
        }

        public async Task<CustomerDetailDto> CreateCustomer(AddCustomerDto addDto)
        {
            // build url
            string url = CustomerUri.CreateCustomer;

            // create the customer
            return await Post<CustomerDetailDto>(addDto, url);
        }

        /// <summary>
        /// Goes through Post like CreateCustomer, and its address takes no id, unlike GetCustomer
        /// and DeleteCustomer.
        /// </summary>
        public async Task<CustomerDetailDto> UpdateCustomer(UpdateCustomerDto dto)
        {
            // build url
            string url = CustomerUri.UpdateCustomer;

            // update the customer
            return await Post<CustomerDetailDto>(dto, url);
        }

        /// <summary>
        /// Returns the base Delete result directly.
        /// </summary>
        public async Task<bool> DeleteCustomer(Guid id)
        {
            // build url
            string url = CustomerUri.DeleteCustomer(id);

            // delete the customer
            return await Delete(url);
        }

        #region IWebRepoErrorHandler Implementation

        public override Task Handle(
            IEnumerable<CustomResponseMessage> serverMessages,
            HttpStatusCode statusCode,
            string url,
            string payload
            )
        {
            // Thrown synchronously because the method is not async, so no Task is ever returned.
            throw new CustomerRepoException(serverMessages, statusCode, url, payload);
        }

        #endregion
    }
}
