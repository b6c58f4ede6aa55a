/*
 * Manages task action types through TaskActionTypeUri URLs and the inherited WebRepo helpers,
 * covering list, detail, create, update and delete calls. GetSystemTaskActionType builds a typed
 * filter with QueryBuilder and runs it through QueryTaskActionTypes, then takes the first match.
 * Error responses are turned into TaskActionTypeRepoException by the two Handle overrides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Model;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Melvetor.Squid.Contract.Services;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Dto.Inventory;
using Torrimex.Client.Model.Dto.Tasks;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    public class TaskActionTypeRepo : WebRepo, ITaskActionTypeRepo
    {
        private readonly ISerialiserService _serialiser;
        public TaskActionTypeRepo(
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
                  new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory),
                  transferAuthorisedConfig,
                  serverLocationService,
                  serialiser,
                  TaskActionTypeUri.ServiceName)
        {
            // Besides being passed to the base, the serialiser is also kept in _serialiser.
            _serialiser = serialiser;
        }

        public async Task<PageResult<TaskActionTypeSummaryDto>> QueryTaskActionTypes(string oDataQueryOptions = null)
        {
            var url = TaskActionTypeUri.GetTaskActionTypes;
            // Merging the options into the URL is left to the ApplyOdataQueryOptions extension,
            // and this method does not add $count itself.
            url = url.ApplyOdataQueryOptions(oDataQueryOptions);
            var result = await Get<PageResult<TaskActionTypeSummaryDto>>(url);
            return result;
        }

        public async Task<PageResult<TaskActionTypeSummaryDto>> QueryTaskActionTypes(IRestQuery<TaskActionTypeSummaryDto> query)
        {
            // This overload returns the bare page, while the Continuation variant below wraps the
            // page with the query.
            var page = await QueryTaskActionTypes(query.AsRestQuery());
            return page;
        }

        public async Task<IQueryResult<TaskActionTypeSummaryDto>> QueryTaskActionTypesContinuation(IRestQuery<TaskActionTypeSummaryDto> query)
        {
            var page = await QueryTaskActionTypes(query.AsRestQuery());
            return page.AsQueryResult(query);
        }

        public async Task<TaskActionTypeSummaryDto> CreateTaskActionType(AddTaskActionTypeDto dto)
        {
            // Create and update both POST the DTO and expect the summary DTO back, not a separate
            // detail type.
            var url = TaskActionTypeUri.CreateTaskActionType;
            var result = await Post<TaskActionTypeSummaryDto>(dto, url);
            return result;
        }

        public async Task<TaskActionTypeSummaryDto> UpdateTaskActionType(UpdateTaskActionTypeDto dto)
        {
            var url = TaskActionTypeUri.UpdateTaskActionType;
            var result = await Post<TaskActionTypeSummaryDto>(dto, url);
            return result;
        }

        public async Task<TaskActionTypeSummaryDto> GetDetail(Guid id)
        {
            var url = TaskActionTypeUri.GetDetail(id);
            var result = await Get<TaskActionTypeSummaryDto>(url);
            return result;
        }

        public async Task<TaskActionTypeSummaryDto> GetSystemTaskActionType(SystemTaskActionType serviceType)
        {
            // The query starts empty and gets one Type equality clause chosen by the enum; for
            // example, CycleCount filters on the string "Cyclecount". A value that matches no case
            // adds no clause, so the unfiltered list is queried.
            var query = QueryBuilder<TaskActionTypeSummaryDto>.NewQuery();

            switch (serviceType)
            {
                case SystemTaskActionType.Service:
                    query.And(x => x.Type, "Service");
                    break;
                case SystemTaskActionType.Inventory:
                    query.And(x => x.Type, "Inventory");
                    break;
                case SystemTaskActionType.CycleCount:
                    query.And(x => x.Type, "Cyclecount");
                    break;
                case SystemTaskActionType.Order:
                    query.And(x => x.Type, "Order");
                    break;
                case SystemTaskActionType.ItemSearch:
                    query.And(x => x.Type, "ItemSearch");
                    break;
            }

            var page = await QueryTaskActionTypes(query.Build());
            // Only the first item of the returned page is used. If nothing matches, FirstOrDefault
            // yields the default value, so callers must handle a missing result.
            var item = page.FirstOrDefault();
            return item;
        }

        public async Task<bool> Delete(Guid id)
        {
            // The base Delete's success flag is returned unchanged.
            var url = TaskActionTypeUri.Delete(id);
            var result = await Delete(url);
            return result;
        }

        /// <summary>
        /// This override always throws, and because it is not async it throws synchronously instead
        /// of returning a faulted Task.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            throw new TaskActionTypeRepoException(serverMessages, statusCode, url, payload);
        }

        public override async Task Handle(HttpResponseMessage response, string url, string payload)
        {
            // The response body is read and reported as "url -- payload -- body" in the exception
            // message.
            var serverMessage = await GetResponseString(response);
            var message = $"{url} -- {payload} -- {serverMessage}";
            throw new TaskActionTypeRepoException(message);
        }
    }
}
