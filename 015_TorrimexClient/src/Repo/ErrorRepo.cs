/*
 * Sends log entries and reads stored error logs through the same inherited Get, Post and Delete
 * helpers as the department repository. The three logging shortcuts each build an AddErrorLogDto
 * and pass it to LogError, the only method here that posts to the create address. The query
 * methods funnel typed queries into the OData string overload. Failures are raised as
 * ErrorRepoException from the two Handle overrides.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.ErrorLogs;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.RelativeUri;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class ErrorRepo : WebRepo,IErrorRepo
    {
        public ErrorRepo(
          IAuthenticationRepo authenticationRepo,
          ITorrimexOnlineConnectivityService onlineConnectivityService,
          IHttpClientHandlerFactory httpClientHandlerFactory,
          IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
          IServerLocationService serverLocationService,
          ISerialiserService serialiser)
          : base(
              authenticationRepo,
              onlineConnectivityService,
              new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory),
              transferAuthorisedConfig,
              serverLocationService,
              serialiser, ErrorLogUri.ServiceName)
        {
        }

        public async Task<bool> LogException(Exception ex,
           ErrorLevel level = ErrorLevel.Error)
        {
            // Uses the exception's own Message as the log text, with the level defaulting to
            // Error; a null ex throws NullReferenceException here, before anything is sent.
            var error = new AddErrorLogDto(ex.Message, level, ex);
            var result = await LogError(error);
            return result;
        }
        public async Task<bool> LogException(string message, Exception ex,
            ErrorLevel level = ErrorLevel.Error)
        {
            // Lets the caller supply the log text while still attaching the exception object.
            var error = new AddErrorLogDto(message, level, ex);
            var result = await LogError(error);
            return result;
        }
        public async Task<bool> LogMessage(string message,
            ErrorLevel level = ErrorLevel.Success)
        {
            // The level defaults to ErrorLevel.Success rather than Error and no exception is
            // attached, so plain messages go through the same error-log endpoint.
            var error = new AddErrorLogDto(message, level, null);
            var result = await LogError(error);
            return result;
        }

        public async Task<bool> LogError(AddErrorLogDto error)
        {
            var uri = ErrorLogUri.CreateErrorlog;
            // The returned bool comes straight from the non-generic Post; no DTO is read back.
            var result = await Post(error, uri);

            return result;
        }

        public async Task<PageResult<ErrorLogSummaryDto>> QueryErrorLogs(string oDataQueryOptions = null)
        {
            var result = await Get<PageResult<ErrorLogSummaryDto>>(ErrorLogUri.GetErrorLogs.ApplyOdataQueryOptions(oDataQueryOptions));
            return result;
        }

        public async Task<PageResult<ErrorLogSummaryDto>> QueryErrorLogs(IRestQuery<ErrorLogSummaryDto> query)
        {
            // Reduces the typed query to an OData string with AsRestQuery and reuses the string
            // overload.
            var pageResult = await QueryErrorLogs(query.AsRestQuery());
            return pageResult;
        }

        public async Task<IQueryResult<ErrorLogSummaryDto>> QueryErrorLogsContinuation(IRestQuery<ErrorLogSummaryDto> query)
        {
            var pageResult = await QueryErrorLogs(query.AsRestQuery());
            return pageResult.AsQueryResult(query);
        }

        public async Task<ErrorLogDetailDto> GetErrorLogById(Guid id)
        {
            var uri = ErrorLogUri.GetErrorLog(id);
            var result = await Get<ErrorLogDetailDto>(uri);
            return result;
        }

        public async Task<bool> DeleteErrorLog(Guid id)
        {
            var uri = ErrorLogUri.DeleteErrorLog(id);
            var result = await Delete(uri);
            return result;
        }


        #region Error Handlers
        public override Task Handle(
            IEnumerable<CustomResponseMessage> serverMessages,
            HttpStatusCode statusCode, 
            string url, 
            string payload)
        {
            // The method is not async, so this is thrown synchronously and carries the server
            // messages, status code, url and payload.
            throw new ErrorRepoException(serverMessages, statusCode, url, payload);
        }
        
        public override async Task Handle(HttpResponseMessage response, string url, string payload)
        {
            var responseMsg = await GetResponseString(response);
            // The text is the url, payload and response body joined by " -- "; because the method
            // is async, the throw surfaces when the returned Task is awaited.
            throw new ErrorRepoException(url + " -- " + payload + " -- " + responseMsg);
        }
        #endregion
    }
}
