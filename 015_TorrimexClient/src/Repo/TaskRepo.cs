/*
 * Client-side repository for task records. Each public method maps one operation onto a URI from
 * TaskUri and sends it through the Get, Post or Delete helper inherited from WebRepo, returning
 * the deserialised response. The list queries build an OData-style query string and always make
 * sure a $count option is present. The typed-query and continuation overloads funnel into those
 * string-based methods. Media and hyperlink uploads share one upload endpoint through the
 * inherited UploadMediaAsync. The two Handle overrides turn error information into
 * TaskRepoException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Tasks;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;
using Melvetor.Squid.Contract.Services;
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
using Torrimex.Client.Model.Dto.Tasks;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Uri;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class TaskRepo : WebRepo, ITaskRepo
    {
        /// <summary>
        /// Each instance builds its own SimpleHttpTransferer from the connectivity service and
        /// handler factory, and passes TaskUri.ServiceName to the base constructor.
        /// </summary>
        public TaskRepo(
            IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig, 
            IServerLocationService serverLocationService, 
            ISerialiserService serialiser)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory),
                transferAuthorisedConfig, serverLocationService, serialiser, TaskUri.ServiceName)
        {
        }

        public async Task<PageResult<TaskSummaryDto>> QueryTasks(string oDataQueryOptions = null)
        {
            var url = TaskUri.GetTasks;
            // Null or empty options leave the base URL untouched. Otherwise a '?' is inserted only
            // when the caller did not start with one, so "$top=10" and "?$top=10" produce the same
            // URL.
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                if (oDataQueryOptions[0] != '?')
                    url += "?";

                url += oDataQueryOptions;
            }

            // $count=true is the OData option asking the server to include the total number of
            // matches. The check scans the whole URL, so a caller's own $count option is kept as
            // given. For a base URL without '?', options "$top=10" give base +
            // "?$top=10&$count=true", and no options give base + "?$count=true".
            if (!url.Contains("$count"))
            {
                if (url.Contains("?"))
                    url += "&$count=true";
                else
                    url += "?$count=true";
            }

            var result = await Get<PageResult<TaskSummaryDto>>(url);
            return result;
        }

        public async Task<PageResult<TaskSummaryDto>> QueryTasks(IRestQuery<TaskSummaryDto> query)
        {
            // Renders the typed query to its string form and reuses the string overload, so the
            // same '?' and $count rules apply.
            var result = await QueryTasks(query.AsRestQuery());
            return result;
        }

        public async Task<IQueryResult<TaskSummaryDto>> QueryTasksContinuation(IRestQuery<TaskSummaryDto> query)
        {
            // Sends the same request as QueryTasks, but wraps the page together with the original
            // query through AsQueryResult, which is why the query object itself is passed on
            // rather than only its string.
            var result = await QueryTasks(query.AsRestQuery());
            return result.AsQueryResult(query);
        }

        public async Task<TaskDetailDto> Create(AddTaskDto dto)
        {
            var url = TaskUri.Create;
            var result = await Post<TaskDetailDto>(dto, url);
            return result;
        }

        public async Task<TaskDetailDto> GetTask(Guid id)
        {
            var url = TaskUri.GetTask(id);
            var result = await Get<TaskDetailDto>(url);
            return result;
        }

        /// <summary>
        /// Update, the status changes and the start, end and cancel actions all POST their DTO as
        /// the body and return the task detail deserialised from the reply.
        /// </summary>
        public async Task<TaskDetailDto> Update(UpdateTaskDto updateDto)
        {
            var url = TaskUri.Update;
            var result = await Post<TaskDetailDto>(updateDto, url);
            return result;
        }

        public async Task<TaskDetailDto> UpdateTaskStatus(UpdateTaskStatusDto updateDto)
        {
            var url = TaskUri.UpdateTaskStatus;
            var result = await Post<TaskDetailDto>(updateDto, url);
            return result;
        }

        public async Task<TaskDetailDto> UpdateTaskActionStatus(UpdateTaskActionStatusDto updateDto)
        {
            var url = TaskUri.UpdateTaskActionStatus;
            var result = await Post<TaskDetailDto>(updateDto, url);
            return result;
        }

        public async Task<int> GetMyOpenTaskCount()
        {
            var url = TaskUri.GetMyOpenTaskCount;
            // The endpoint's response body is deserialised straight into an int.
            var result = await Get<int>(url);
            return result;
        }

        /// <summary>
        /// Applies the same query-string rules as QueryTasks, but to the current user's task
        /// endpoint.
        /// </summary>
        public async Task<PageResult<TaskSummaryDto>> QueryMyTasks(string oDataQueryOptions = null)
        {
            var url = TaskUri.GetMyTasks;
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

            var result = await Get<PageResult<TaskSummaryDto>>(url);
            return result;
        }

        public async Task<PageResult<TaskSummaryDto>> QueryMyTasks(IRestQuery<TaskSummaryDto> query)
        {
            var result = await QueryMyTasks(query.AsRestQuery());
            return result;
        }

        public async Task<IQueryResult<TaskSummaryDto>> QueryMyTasksContinuation(IRestQuery<TaskSummaryDto> query)
        {
            var result = await QueryMyTasks(query.AsRestQuery());
            return result.AsQueryResult(query);
        }

        public async Task<TaskDetailDto> StartTask(StartTaskDto dto)
        {
            var url = TaskUri.Start;
            var result = await Post<TaskDetailDto>(dto, url);
            return result;
        }

        public async Task<TaskDetailDto> EndTask(EndTaskDto dto)
        {
            var url = TaskUri.End;
            var result = await Post<TaskDetailDto>(dto, url);
            return result;
        }

        public async Task<TaskDetailDto> CancelTask(CancelTaskDto dto)
        {
            var url = TaskUri.Cancel;
            var result = await Post<TaskDetailDto>(dto, url);
            return result;
        }

        public async Task<bool> DeleteTask(Guid id)
        {
            var url = TaskUri.DeleteTask(id);
            // Returns the server's boolean reply, whereas media deletion returns the updated task
            // detail.
            var result = await Delete<bool>(url);
            return result;
        }


        public async Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto)
        {
            // The stream, file path and metadata go to the inherited UploadMediaAsync together
            // with the task upload endpoint.
            var result = await UploadMediaAsync(
                mediaDto,
                inputStream,
                fullFilePath,
                TaskUri.UploadMedia
            );
            return result;
        }

        public async Task<bool> UploadHyperlink(UploadMediaDto mediaDto)
        {
            // Uses the same endpoint as UploadMedia but passes null for both stream and path, so
            // mediaDto is the only content supplied.
            var result = await UploadMediaAsync(
                mediaDto,
                null,
                null,
                TaskUri.UploadMedia
            );
            return result;
        }

        public async Task<TaskDetailDto> DeleteMedia(Guid id, Guid mediaId)
        {
            var url = TaskUri.DeleteMedia(id, mediaId);
            var result = await Delete<TaskDetailDto>(url);
            return result;
        }

        public async Task<TaskDetailDto> MakePrimaryImage(Guid id, Guid mediaId)
        {
            var uri = TaskUri.SetPrimaryImage(id, mediaId);
            // Both IDs travel in the URI, so the POST body is null.
            var result = await Post<TaskDetailDto>(null, uri);
            return result;
        }

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // Reads the response body through GetResponseString, then throws a TaskRepoException
            // whose message joins URL, payload and body with " -- ". Because of this, the returned
            // task always faults and never completes normally.
            var messages = await GetResponseString(responseMessage);
            throw new TaskRepoException($"{url} -- {payload} -- {messages}");
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // This method is not marked async, so the exception is thrown directly to whoever
            // calls Handle instead of being stored in the returned Task.
            throw new TaskRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
