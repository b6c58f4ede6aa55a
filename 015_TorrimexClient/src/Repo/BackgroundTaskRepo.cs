/*
 * Background tasks are fetched from a web service by building relative URLs with BackgroundTaskUri
 * and passing them to the inherited generic Get, which deserialises the reply into summary DTOs.
 * The constructor gives the WebRepo base a fresh SimpleHttpTransferer along with the auth,
 * connectivity, config and serialiser services, under the background-task service name. The
 * IRestQuery overloads reduce to the string overload. Both Handle overrides end by throwing
 * BackgroundTaskRepoException.
 */
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Extensions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.BackgroundTasks;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;



namespace Torrimex.Client.Repo
{
    public class BackgroundTaskRepo : WebRepo, IBackgroundTaskRepo, IBaseWebRepo
    {
        /// <summary>
        /// The transferer is built here for each repo instance, from the same connectivity service
        /// that is also handed to the base.
        /// </summary>
        public BackgroundTaskRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService, IHttpClientHandlerFactory httpClientHandlerFactory,
                                    Contract.Config.IAuthorisedHttpTransferConfigService transferAuthorisedConfig, Contract.Config.IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig) 
            : base(authenticationRepo, 
                onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig), 
                transferAuthorisedConfig,
                serverLocationService,
                serialiser,
                BackgroundTaskUri.ServiceName)
        {

        }

        public async Task<PageResult<BackgroundTaskSummaryDto>> QueryBackgroundTasks(string oDataQueryOptions = null)
        {
            var url = BackgroundTaskUri.GetBackgroundTasks.ApplyOdataQueryOptions(oDataQueryOptions);

            return await Get<PageResult<BackgroundTaskSummaryDto>>(url);
        }

        public async Task<PageResult<BackgroundTaskSummaryDto>> QueryBackgroundTasks(IRestQuery<BackgroundTaskSummaryDto> query)
        {
            // AsRestQuery turns the typed query into an OData options string, so both overloads go
            // through the same URL building.
            return await QueryBackgroundTasks(query.AsRestQuery());
        }


        public async Task<IQueryResult<BackgroundTaskSummaryDto>> QueryBackgroundTasksContinuation(IRestQuery<BackgroundTaskSummaryDto> query)
        {
            // The page is fetched as above and then passed, with the original query, to
            // AsQueryResult, so the result stays linked to the query that produced it.
            var result = await QueryBackgroundTasks(query.AsRestQuery());

            return result.AsQueryResult(query);
        }

        public async Task<BackgroundTaskSummaryDto> GetBackgroundTaskById(Guid id)
        {
            var url = BackgroundTaskUri.GetBackgroundTask(id);
            return await Get<BackgroundTaskSummaryDto>(url);
        }

        public async Task<List<BackgroundTaskSummaryDto>> GetPendingBackgroundTasksFor(Guid id)
        {
            // The id is placed in the URL, and the reply is a plain list rather than a paged
            // result.
            var url = BackgroundTaskUri.GetPendingBackgroundTasksFor(id);
            return await Get<List<BackgroundTaskSummaryDto>>(url);
        }

        public async Task<List<BackgroundTaskSummaryDto>> GetMyPendingBackgroundTasks()
        {
            // Unlike the call above, this URL takes no argument.
            var url = BackgroundTaskUri.GetMyPendingBackgroundTasks;

            return await Get<List<BackgroundTaskSummaryDto>>(url);
        }

        /// <summary>
        /// The method is not async, so the exception is raised as soon as it is called rather than
        /// stored in a faulted task.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url = null, string payload = null)
        {
            throw new BackgroundTaskRepoException(serverMessages, statusCode, url, payload);
        }

        public override async Task Handle(HttpResponseMessage response, string url, string payload)
        {
            string respCont = null;

            // The response body is read first so it can go into the message in the form url --
            // payload -- body. Because the catch uses a bare throw;, either the repo exception or
            // a failure while reading the body reaches the caller with its stack trace intact.
            try
            {
                respCont = await GetResponseString(response);

                throw new BackgroundTaskRepoException(url + " -- " + payload + " -- " + respCont);
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}    
