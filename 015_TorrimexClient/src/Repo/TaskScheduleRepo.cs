/*
 * Client-side repository for task schedules. Each operation takes its URI from TaskScheduleUri and
 * goes through the inherited Get, Post or Delete helper, returning the deserialised reply. The
 * list queries append OData query options and guarantee a $count option, and the typed-query and
 * continuation overloads reuse those string-based methods. Errors passed to the two Handle
 * overrides become TaskScheduleRepoException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.TaskSchedules;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;

using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class TaskScheduleRepo : WebRepo, ITaskScheduleRepo
    {
        /// <summary>
        /// Builds a fresh SimpleHttpTransferer for this instance and passes
        /// TaskScheduleUri.ServiceName to the base constructor.
        /// </summary>
        public TaskScheduleRepo(
            IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory),
                transferAuthorisedConfig, serverLocationService, serialiser, TaskScheduleUri.ServiceName)
        {
        }

        public async Task<PageResult<TaskScheduleSummaryDto>> QueryTaskSchedules(string oDataQueryOptions = null)
        {
            var url = TaskScheduleUri.GetTaskSchedules;
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                // An options string without a leading '?' gets one added, so "$top=5" becomes
                // "?$top=5" after the base URL. Null or empty options add nothing here.
                if (oDataQueryOptions[0] != '?')
                    url += "?";

                url += oDataQueryOptions;
            }

            // $count=true is joined with '&' if the URL already holds a '?', otherwise with '?'.
            // It is skipped when "$count" appears anywhere in the URL, which keeps an explicit
            // caller setting.
            if (!url.Contains("$count"))
            {
                if (url.Contains("?"))
                    url += "&$count=true";
                else
                    url += "?$count=true";
            }

            var result = await Get<PageResult<TaskScheduleSummaryDto>>(url);
            return result;
        }

        public async Task<PageResult<TaskScheduleSummaryDto>> QueryTaskSchedules(IRestQuery<TaskScheduleSummaryDto> query)
        {
            // Converts the typed query with AsRestQuery so it follows exactly the string
            // overload's URL rules.
            var result = await QueryTaskSchedules(query.AsRestQuery());
            return result;
        }

        public async Task<IQueryResult<TaskScheduleSummaryDto>> QueryTaskSchedulesContinuation(IRestQuery<TaskScheduleSummaryDto> query)
        {
            var result = await QueryTaskSchedules(query.AsRestQuery());
            // Pairs the fetched page with the query that produced it through AsQueryResult.
            return result.AsQueryResult(query);
        }

        public async Task<TaskScheduleDetailDto> Create(AddTaskScheduleDto dto)
        {
            var url = TaskScheduleUri.Create;
            var result = await Post<TaskScheduleDetailDto>(dto, url);
            return result;
        }

        public async Task<TaskScheduleDetailDto> GetTaskSchedule(Guid id)
        {
            var url = TaskScheduleUri.GetTaskSchedule(id);
            var result = await Get<TaskScheduleDetailDto>(url);
            return result;
        }

        public async Task<TaskScheduleDetailDto> Update(UpdateTaskScheduleDto updateDto)
        {
            var url = TaskScheduleUri.Update;
            var result = await Post<TaskScheduleDetailDto>(updateDto, url);
            return result;
        }

        public async Task<int> GetMyOpenTaskScheduleCount()
        {
            var url = TaskScheduleUri.GetMyOpenTaskScheduleCount;
            // The reply body is read directly as an int count.
            var result = await Get<int>(url);
            return result;
        }

        public async Task<PageResult<TaskScheduleSummaryDto>> QueryMyTaskSchedules(string oDataQueryOptions = null)
        {
            // Uses the same option and $count handling as QueryTaskSchedules, aimed at the current
            // user's schedules endpoint.
            var url = TaskScheduleUri.GetMyTaskSchedules;
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                if (oDataQueryOptions[0] != '?')
                    url += "?";

                url += oDataQueryOptions;
            }

            if (!url.Contains("$count"))
            {
                if (url.Contains("?"))
                    url += "&$count=true";
                else
                    url += "?$count=true";
            }

            var result = await Get<PageResult<TaskScheduleSummaryDto>>(url);
            return result;
        }

        public async Task<PageResult<TaskScheduleSummaryDto>> QueryMyTaskSchedules(IRestQuery<TaskScheduleSummaryDto> query)
        {
            var result = await QueryMyTaskSchedules(query.AsRestQuery());
            return result;
        }

        public async Task<IQueryResult<TaskScheduleSummaryDto>> QueryMyTaskSchedulesContinuation(IRestQuery<TaskScheduleSummaryDto> query)
        {
            var result = await QueryMyTaskSchedules(query.AsRestQuery());
            return result.AsQueryResult(query);
        }

        public async Task<TaskScheduleDetailDto> StartSchedule(StartTaskScheduleDto dto)
        {
            // Start, end and cancel each POST their DTO and return the schedule detail from the
            // reply.
            var url = TaskScheduleUri.Start;
            var result = await Post<TaskScheduleDetailDto>(dto, url);
            return result;
        }

        public async Task<TaskScheduleDetailDto> EndSchedule(EndTaskScheduleDto dto)
        {
            var url = TaskScheduleUri.End;
            var result = await Post<TaskScheduleDetailDto>(dto, url);
            return result;
        }

        public async Task<TaskScheduleDetailDto> CancelSchedule(CancelTaskScheduleDto dto)
        {
            var url = TaskScheduleUri.Cancel;
            var result = await Post<TaskScheduleDetailDto>(dto, url);
            return result;
        }

        public async Task<bool> Delete(Guid id)
        {
            var url = TaskScheduleUri.DeleteTaskSchedule(id);
            // Delete<bool>(url) carries a type argument, so it binds to the inherited generic
            // method rather than recursing into this Delete(Guid).
            var result = await Delete<bool>(url);
            return result;
        }

        public async Task<List<Guid>> GetDeletedTaskSchedules(long? deletedOnOrAfter)
        {
            // The optional cutoff is handed as is to TaskScheduleUri.GetDeletedTaskSchedules to
            // build the URL, and the body is read as a list of Guid IDs.
            var url = TaskScheduleUri.GetDeletedTaskSchedules(deletedOnOrAfter);
            var result = await Get<List<Guid>>(url);
            return result;
        }

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // Awaits the response body text, then throws a TaskScheduleRepoException that joins
            // URL, payload and body with " -- ". The returned task therefore always faults.
            var messages = await GetResponseString(responseMessage);
            throw new TaskScheduleRepoException($"{url} -- {payload} -- {messages}");
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // This method is not async, so the exception surfaces synchronously from the Handle
            // call rather than through the returned Task.
            throw new TaskScheduleRepoException(serverMessages,statusCode, url, payload);
        }
    }
}
