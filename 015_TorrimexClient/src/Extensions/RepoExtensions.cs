using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Exceptions;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Torrimex.Client.Extensions
{
    /// <summary>
    /// Shared retry helpers for web repo calls; every overload funnels into one of the four core
    /// loops, which all apply the same rules.
    /// </summary>
    public static class RepoExtensions
    {
        /// <summary>
        /// Shared by all callers and bumped without locking, so concurrent requests can get the
        /// same or skipped generated ids.
        /// </summary>
        private static long _requestCount;

        /// <summary>
        /// Attempts a request for the given repo, respecting the givens settings.
        /// </summary>
        /// <param name="repo"></param>
        /// <param name="action"></param>
        /// <param name="logService"></param>
        /// <param name="errorMessage"></param>
        /// <param name="requestId"></param>
        /// <param name="backoffDelayMs"></param>
        /// <param name="maxRetries"></param>
        /// <param name="retryOnConnectivityError"></param>
        /// <param name="retryOnAnyWebError"></param>
        /// <param name="retryStatusCodes"></param>
        /// <param name="retryExceptionTypes"></param>
        /// <returns></returns>
        public static RequestResult<bool> RequestWithRetry(this IBaseWebRepo repo, Action action, ILogService logService, string errorMessage = null,
            string requestId = null, int backoffDelayMs = 1000, int maxRetries = 3, bool retryOnConnectivityError = true, bool retryOnAnyWebError = true,
            List<int> retryStatusCodes = null, List<Type> retryExceptionTypes = null)
        {

            // Wraps the action so the generic loop can treat it as a call that returns true on
            // success.
            return RequestWithRetry(() =>
            {
                action.Invoke();
                return true;
            }, logService, errorMessage, requestId, backoffDelayMs, maxRetries, retryOnConnectivityError, retryOnAnyWebError, retryStatusCodes, retryExceptionTypes);
        }

        /// <summary>
        /// Attempts a request respecting the given settings.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="logService"></param>
        /// <param name="errorMessage"></param>
        /// <param name="requestId"></param>
        /// <param name="backoffDelayMs"></param>
        /// <param name="maxRetries"></param>
        /// <param name="retryOnConnectivityError"></param>
        /// <param name="retryOnAnyWebError"></param>
        /// <param name="retryStatusCodes"></param>
        /// <param name="retryExceptionTypes"></param>
        /// <returns></returns>
        public static RequestResult<bool> RequestWithRetry(Action action, ILogService logService, string errorMessage = null,
            string requestId = null, int backoffDelayMs = 1000, int maxRetries = 3, bool retryOnConnectivityError = true,
            bool retryOnAnyWebError = true, List<int> retryStatusCodes = null, List<Type> retryExceptionTypes = null)
        {
            return RequestWithRetry(() =>
            {
                action.Invoke();
                return true;
            }, logService, errorMessage, requestId, backoffDelayMs, maxRetries, retryOnConnectivityError, retryOnAnyWebError, retryStatusCodes, retryExceptionTypes);
        }

        /// <summary>
        /// Attempts a request for the given repo, respecting the given settings.
        /// </summary>
        /// <param name="repo"></param>
        /// <param name="action"></param>
        /// <param name="logService"></param>
        /// <param name="errorMessageFunc"></param>
        /// <param name="requestId"></param>
        /// <param name="backoffDelayMs"></param>
        /// <param name="maxRetries"></param>
        /// <param name="retryOnConnectivityError"></param>
        /// <param name="retryOnAnyWebError"></param>
        /// <param name="retryStatusCodes"></param>
        /// <param name="retryExceptionTypes"></param>
        /// <returns></returns>
        public static RequestResult<bool> RequestWithRetry(this IBaseWebRepo repo, Action action, ILogService logService, Func<string> errorMessageFunc,
           string requestId = null, int backoffDelayMs = 1000, int maxRetries = 3, bool retryOnConnectivityError = true, bool retryOnAnyWebError = true,
           List<int> retryStatusCodes = null, List<Type> retryExceptionTypes = null)
        {
            return RequestWithRetry(() =>
            {
                action.Invoke();
                return true;
            }, logService, errorMessageFunc, requestId, backoffDelayMs, maxRetries, retryOnConnectivityError, retryOnAnyWebError, retryStatusCodes, retryExceptionTypes);
        }

        /// <summary>
        /// Attempts a reqeuest with the given settings.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="logService"></param>
        /// <param name="errorMessageFunc"></param>
        /// <param name="requestId"></param>
        /// <param name="backoffDelayMs"></param>
        /// <param name="maxRetries"></param>
        /// <param name="retryOnConnectivityError"></param>
        /// <param name="retryOnAnyWebError"></param>
        /// <param name="retryStatusCodes"></param>
        /// <param name="retryExceptionTypes"></param>
        /// <returns></returns>
        public static RequestResult<bool> RequestWithRetry(Action action, ILogService logService, Func<string> errorMessageFunc,
            string requestId = null, int backoffDelayMs = 1000, int maxRetries = 3, bool retryOnConnectivityError = true,
            bool retryOnAnyWebError = true, List<int> retryStatusCodes = null, List<Type> retryExceptionTypes = null)
        {
            return RequestWithRetry(() =>
            {
                action.Invoke();
                return true;
            }, logService, errorMessageFunc, requestId, backoffDelayMs, maxRetries, retryOnConnectivityError, retryOnAnyWebError, retryStatusCodes, retryExceptionTypes);
        }

        /// <summary>
        /// Attempts the given request for the repo with the given settings.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="repo"></param>
        /// <param name="func"></param>
        /// <param name="logService"></param>
        /// <param name="errorMessage"></param>
        /// <param name="requestId"></param>
        /// <param name="backoffDelayMs"></param>
        /// <param name="maxRetries"></param>
        /// <param name="retryOnConnectivityError"></param>
        /// <param name="retryOnAnyWebError"></param>
        /// <param name="retryStatusCodes"></param>
        /// <param name="retryExceptionTypes"></param>
        /// <returns></returns>
        public static RequestResult<T> RequestWithRetry<T>(this IBaseWebRepo repo, Func<T> func, ILogService logService, string errorMessage = null,
            string requestId = null, int backoffDelayMs = 1000, int maxRetries = 3, bool retryOnConnectivityError = true,
            bool retryOnAnyWebError = true, List<int> retryStatusCodes = null, List<Type> retryExceptionTypes = null)
        {
            // The repo argument is never used; it only lets this be called as an extension method
            // on a repo.
            return RequestWithRetry(func, logService, errorMessage, requestId, backoffDelayMs, maxRetries, retryOnConnectivityError, retryOnAnyWebError,
                retryStatusCodes, retryExceptionTypes);
        }

        /// <summary>
        /// Attempts the request with the given settings.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <param name="logService"></param>
        /// <param name="errorMessage"></param>
        /// <param name="requestId"></param>
        /// <param name="backoffDelayMs"></param>
        /// <param name="maxRetries"></param>
        /// <param name="retryOnConnectivityError"></param>
        /// <param name="retryOnAnyWebError"></param>
        /// <param name="retryStatusCodes"></param>
        /// <param name="retryExceptionTypes"></param>
        /// <returns></returns>
        public static RequestResult<T> RequestWithRetry<T>(Func<T> func, ILogService logService, string errorMessage = null,
            string requestId = null, int backoffDelayMs = 1000, int maxRetries = 3, bool retryOnConnectivityError = true,
            bool retryOnAnyWebError = true, List<int> retryStatusCodes = null, List<Type> retryExceptionTypes = null)
        {
            // maxRetries counts total attempts, not retries after the first: with the default of 3
            // the call runs at most three times. Zero or a negative value still gives one attempt
            // because the loop is do-while.
            var maxRetry = maxRetries;
            var currentRetry = 0;

            //Safety checks on settings
            var backoffMs = backoffDelayMs;
            // A zero or negative delay is replaced by 2000ms rather than retrying with no pause.
            if (backoffMs <= 0)
                backoffMs = 2000;

            // With no status list given, only 429 is retried when retryOnAnyWebError is false.
            if (retryStatusCodes == null || retryStatusCodes.Count <= 0)
                retryStatusCodes = new List<int> { 429 };

            // Generated ids come from the shared counter, so a caller-supplied id still advances
            // it.
            _requestCount++;
            if (string.IsNullOrEmpty(requestId))
                requestId = _requestCount.ToString();

            Exception lastException = null;
            do
            {
                currentRetry++;
                try
                {
                    var result = func();
                    return RequestResult<T>.Success(result);
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    // WebRepoException is checked first, so a repo error is never treated as a
                    // connectivity error or matched against retryExceptionTypes.
                    if (ex is WebRepoException webRepoException)
                    {
                        //If it's a web repo exception, only retrying if we want to retry any web error, or the http status code is in the retry list.
                        if (retryOnAnyWebError || retryStatusCodes.Contains((int)webRepoException.StatusCode))
                        {
                            logService.LogMessage($"RequestId '{requestId}': Received Http '{webRepoException.StatusCode}' for request '{webRepoException.Url}'. Backing off for {backoffMs}ms.", ErrorLevel.Debug, ex);
                            // Blocks the calling thread for the whole delay.
                            backoffMs.WaitMs();
                        }
                        else
                        {
                            //Status code is not retryable so stop retrying.
                            if (!string.IsNullOrEmpty(errorMessage))
                                logService.LogMessage($"RequestId '{requestId}': {errorMessage}", ErrorLevel.Info, ex);
                            return RequestResult<T>.Error(lastException);
                        }
                    }
                    else if (ex.IsConnectivityException())
                    {
                        //Check if it's an issue with the internet or the site being unavailable
                        if (ex is WebException webException)
                            logService.LogMessage($"RequestId '{requestId}': Connectivity error with status '{webException.Status}' while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", ErrorLevel.Debug, ex);
                        else
                            logService.LogMessage($"RequestId '{requestId}': Connectivity error while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", ErrorLevel.Debug, ex);

                        // With connectivity retries off, the first connectivity failure ends the
                        // call with an error result.
                        if (retryOnConnectivityError)
                        {
                            backoffMs.WaitMs();
                        }
                        else
                        {
                            //If we don't want to retry connectivity issues then stop retrying
                            if (!string.IsNullOrEmpty(errorMessage))
                                logService.LogMessage($"RequestId '{requestId}': {errorMessage}", ErrorLevel.Info, ex);

                            return RequestResult<T>.Error(lastException);
                        }
                    }
                    else if (retryExceptionTypes != null && retryExceptionTypes.Contains(ex.GetType()))
                    {
                        //If the exception type is in the retry list, retry
                        logService.LogMessage($"RequestId '{requestId}': Received '{ex.GetType()}' while making request, retrying...", ErrorLevel.Debug, ex);
                        backoffMs.WaitMs();
                    }
                    else //Unrecoverable exception so stop retrying.
                    {
                        logService.LogMessage($"RequestId '{requestId}': Unrecoverable error while making request. Returning empty result..", ErrorLevel.Warning, ex);
                        if (!string.IsNullOrEmpty(errorMessage))
                            logService.LogMessage($"RequestId '{requestId}': {errorMessage}", ErrorLevel.Info, ex);
                        return RequestResult<T>.Error(lastException);
                    }
                }

            } while (currentRetry < maxRetry);


            //Failed all retries so return an error result.
            logService.LogMessage($"RequestId '{requestId}': Retry Limit of '{maxRetry}' reached making request. Returning empty result.", ErrorLevel.Warning, lastException);
            // The error message is logged once, only after all attempts fail or on a non-retried
            // error, never per attempt.
            if (!string.IsNullOrEmpty(errorMessage))
                logService.LogMessage($"RequestId '{requestId}': {errorMessage}", ErrorLevel.Info, lastException);

            // The last exception seen is returned; earlier ones are only in the log.
            return RequestResult<T>.Error(lastException);
        }

        /// <summary>
        /// Attempts the request to the repo with the given settings.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="repo"></param>
        /// <param name="func"></param>
        /// <param name="logService"></param>
        /// <param name="errorMessageFunc"></param>
        /// <param name="requestId"></param>
        /// <param name="backoffDelayMs"></param>
        /// <param name="maxRetries"></param>
        /// <param name="retryOnConnectivityError"></param>
        /// <param name="retryOnAnyWebError"></param>
        /// <param name="retryStatusCodes"></param>
        /// <param name="retryExceptionTypes"></param>
        /// <returns></returns>
        public static RequestResult<T> RequestWithRetry<T>(this IBaseWebRepo repo, Func<T> func, ILogService logService, Func<string> errorMessageFunc,
            string requestId = null, int backoffDelayMs = 1000, int maxRetries = 3, bool retryOnConnectivityError = true,
            bool retryOnAnyWebError = true, List<int> retryStatusCodes = null, List<Type> retryExceptionTypes = null)
        {
            return RequestWithRetry(func, logService, errorMessageFunc, requestId, backoffDelayMs, maxRetries, retryOnConnectivityError, retryOnAnyWebError,
                retryStatusCodes, retryExceptionTypes);
        }

        /// <summary>
        /// Attempts the given request with the given settings.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <param name="logService"></param>
        /// <param name="errorMessageFunc"></param>
        /// <param name="requestId"></param>
        /// <param name="backoffDelayMs"></param>
        /// <param name="maxRetries"></param>
        /// <param name="retryOnConnectivityError"></param>
        /// <param name="retryOnAnyWebError"></param>
        /// <param name="retryStatusCodes"></param>
        /// <param name="retryExceptionTypes"></param>
        /// <returns></returns>
        public static RequestResult<T> RequestWithRetry<T>(Func<T> func, ILogService logService, Func<string> errorMessageFunc,
            string requestId = null, int backoffDelayMs = 1000, int maxRetries = 3, bool retryOnConnectivityError = true,
            bool retryOnAnyWebError = true, List<int> retryStatusCodes = null, List<Type> retryExceptionTypes = null)
        {
            // Same loop as the string overload, but the error message is built lazily and only on
            // failure paths.
            var maxRetry = maxRetries;
            var currentRetry = 0;

            //Safety checks on settings
            var backoffMs = backoffDelayMs;
            if (backoffMs <= 0)
                backoffMs = 2000;

            if (retryStatusCodes == null || retryStatusCodes.Count <= 0)
                retryStatusCodes = new List<int> { 429 };

            _requestCount++;
            if (string.IsNullOrEmpty(requestId))
                requestId = _requestCount.ToString();

            Exception lastException = null;
            do
            {
                currentRetry++;
                try
                {
                    var result = func();
                    return RequestResult<T>.Success(result);
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    if (ex is WebRepoException webRepoException)
                    {
                        //If it's a web repo exception, only retrying if we want to retry any web error, or the http status code is in the retry list.
                        if (retryOnAnyWebError || retryStatusCodes.Contains((int)webRepoException.StatusCode))
                        {
                            logService.LogMessage($"RequestId '{requestId}': Received Http '{webRepoException.StatusCode}' for request '{webRepoException.Url}'. Backing off for {backoffMs}ms.", ErrorLevel.Debug, ex);
                            backoffMs.WaitMs();
                        }
                        else
                        {
                            //Status code is not retryable so stop retrying.
                            var error = errorMessageFunc();
                            if (!string.IsNullOrEmpty(error))
                                logService.LogMessage($"RequestId '{requestId}': {error}", ErrorLevel.Info, ex);
                            return RequestResult<T>.Error(lastException);
                        }
                    }
                    else if (ex.IsConnectivityException())
                    {
                        //Check if it's an issue with the internet or the site being unavailable
                        if (ex is WebException webException)
                            logService.LogMessage($"RequestId '{requestId}': Connectivity error with status '{webException.Status}' while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", ErrorLevel.Debug, ex);
                        else
                            logService.LogMessage($"RequestId '{requestId}': Connectivity error while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", ErrorLevel.Debug, ex);

                        if (retryOnConnectivityError)
                        {
                            backoffMs.WaitMs();
                        }
                        else
                        {
                            //If we don't want to retry connectivity issues then stop retrying
                            var error = errorMessageFunc();
                            if (!string.IsNullOrEmpty(error))
                                logService.LogMessage($"RequestId '{requestId}': {error}", ErrorLevel.Info, ex);

                            return RequestResult<T>.Error(lastException);
                        }
                    }
                    else if (retryExceptionTypes != null && retryExceptionTypes.Contains(ex.GetType()))
                    {
                        //If the exception type is in the retry list, retry
                        logService.LogMessage($"RequestId '{requestId}': Received '{ex.GetType()}' while making request, retrying...", ErrorLevel.Debug, ex);
                        backoffMs.WaitMs();
                    }
                    else //Unrecoverable exception so stop retrying.
                    {
                        logService.LogMessage($"RequestId '{requestId}': Unrecoverable error while making request. Returning empty result..", ErrorLevel.Warning, ex);
                        var error = errorMessageFunc();
                        if (!string.IsNullOrEmpty(error))
                            logService.LogMessage($"RequestId '{requestId}': {error}", ErrorLevel.Info, ex);
                        return RequestResult<T>.Error(lastException);
                    }
                }

            } while (currentRetry < maxRetry);


            //Failed all retries so return an error result.
            logService.LogMessage($"RequestId '{requestId}': Retry Limit of '{maxRetry}' reached making request. Returning empty result.", ErrorLevel.Warning, lastException);
            // Called once after the loop; a throw here escapes the method instead of yielding an
            // error result.
            var errorMessage = errorMessageFunc();
            if (!string.IsNullOrEmpty(errorMessage))
                logService.LogMessage($"RequestId '{requestId}': {errorMessage}", ErrorLevel.Info, lastException);

            return RequestResult<T>.Error(lastException);
        }

        /// <summary>
        /// Attempts the given request for the repo with the given settings.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="repo"></param>
        /// <param name="func"></param>
        /// <param name="logService"></param>
        /// <param name="errorMessage"></param>
        /// <param name="requestId"></param>
        /// <param name="backoffDelayMs"></param>
        /// <param name="maxRetries"></param>
        /// <param name="retryOnConnectivityError"></param>
        /// <param name="retryOnAnyWebError"></param>
        /// <param name="retryStatusCodes"></param>
        /// <param name="retryExceptionTypes"></param>
        /// <returns></returns>
        public static async Task<RequestResult<T>> RequestWithRetryAsync<T>(this IBaseWebRepo repo, Func<Task<T>> func, ILogService logService, string errorMessage = null,
            string requestId = null, int backoffDelayMs = 1000, int maxRetries = 3, bool retryOnConnectivityError = true,
            bool retryOnAnyWebError = true, List<int> retryStatusCodes = null, List<Type> retryExceptionTypes = null)
        {

            // The repo argument is unused; it only enables the extension call syntax.
            return await RequestWithRetryAsync(func, logService, errorMessage, requestId, backoffDelayMs, maxRetries, retryOnConnectivityError, retryOnAnyWebError,
                retryStatusCodes, retryExceptionTypes);
        }

        /// <summary>
        /// Attempts the request with the given settings.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <param name="logService"></param>
        /// <param name="errorMessage"></param>
        /// <param name="requestId"></param>
        /// <param name="backoffDelayMs"></param>
        /// <param name="maxRetries"></param>
        /// <param name="retryOnConnectivityError"></param>
        /// <param name="retryOnAnyWebError"></param>
        /// <param name="retryStatusCodes"></param>
        /// <param name="retryExceptionTypes"></param>
        /// <returns></returns>
        public static async Task<RequestResult<T>> RequestWithRetryAsync<T>(Func<Task<T>> func, ILogService logService, string errorMessage = null,
            string requestId = null, int backoffDelayMs = 1000, int maxRetries = 3, bool retryOnConnectivityError = true,
            bool retryOnAnyWebError = true, List<int> retryStatusCodes = null, List<Type> retryExceptionTypes = null)
        {
            var maxRetry = maxRetries;
            var currentRetry = 0;

            //Safety checks on settings
            var backoffMs = backoffDelayMs;
            if (backoffMs <= 0)
                backoffMs = 2000;

            if (retryStatusCodes == null || retryStatusCodes.Count <= 0)
                retryStatusCodes = new List<int> { 429 };

            _requestCount++;
            if (string.IsNullOrEmpty(requestId))
                requestId = _requestCount.ToString();

            Exception lastException = null;
            do
            {
                currentRetry++;
                try
                {
                    // Awaiting inside the try means faults of the returned task are caught and
                    // classified like synchronous throws.
                    var result = await func();
                    return RequestResult<T>.Success(result);
                }
                catch (Exception ex)
                {
                    lastException = ex;

                    if (ex is WebRepoException webRepoException)
                    {
                        //If it's a web repo exception, only retry if we want to retry any web error, or the http status code is in the retry list.
                        if (retryOnAnyWebError || retryStatusCodes.Contains((int)webRepoException.StatusCode))
                        {
                            logService.LogMessage($"RequestId '{requestId}': Received Http '{webRepoException.StatusCode}' for request '{webRepoException.Url}'. Backing off for {backoffMs}ms.", ErrorLevel.Debug, ex);
                            // Waits without blocking the thread, unlike the synchronous overloads.
                            await Task.Delay(backoffMs);
                        }
                        else
                        {
                            //Status code is not retryable so stop retrying.
                            if (!string.IsNullOrEmpty(errorMessage))
                                logService.LogMessage($"RequestId '{requestId}': {errorMessage}", ErrorLevel.Info, ex);
                            return RequestResult<T>.Error(lastException);
                        }
                    }
                    else if (ex.IsConnectivityException())
                    {
                        //Check if it's an issue with the internet or the site being unavailable
                        if (ex is WebException webException)
                            logService.LogMessage($"RequestId '{requestId}': Connectivity error with status '{webException.Status}' while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", ErrorLevel.Debug, ex);
                        else
                            logService.LogMessage($"RequestId '{requestId}': Connectivity error while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", ErrorLevel.Debug, ex);

                        if (retryOnConnectivityError)
                        {
                            await Task.Delay(backoffMs);
                        }
                        else
                        {
                            //If we don't want to retry connectivity issues then stop retrying
                            if (!string.IsNullOrEmpty(errorMessage))
                                logService.LogMessage($"RequestId '{requestId}': {errorMessage}", ErrorLevel.Info, ex);

                            return RequestResult<T>.Error(lastException);
                        }
                    }
                    else if (retryExceptionTypes != null && retryExceptionTypes.Contains(ex.GetType()))
                    {
                        //If the exception type is in the list, retry
                        logService.LogMessage($"RequestId '{requestId}': Received '{ex.GetType()}' while making request, retrying...", ErrorLevel.Debug, ex);
                        await Task.Delay(backoffMs);
                    }
                    else //Unrecoverable exception so stop retrying.
                    {
                        logService.LogMessage($"RequestId '{requestId}': Unrecoverable error while making request. Returning empty result..", ErrorLevel.Warning, ex);
                        if (!string.IsNullOrEmpty(errorMessage))
                            logService.LogMessage($"RequestId '{requestId}': {errorMessage}", ErrorLevel.Info, ex);

                        return RequestResult<T>.Error(lastException);
                    }
                }

            } while (currentRetry < maxRetry);

            //Failed all retries so return an error result.
            logService.LogMessage($"RequestId '{requestId}': Retry Limit of '{maxRetry}' reached making request. Returning empty result.", ErrorLevel.Warning, lastException);
            if (!string.IsNullOrEmpty(errorMessage))
                logService.LogMessage($"RequestId '{requestId}': {errorMessage}", ErrorLevel.Info, lastException);

            return RequestResult<T>.Error(lastException);
        }

        /// <summary>
        /// Attempts the given request to the repo with the given settings.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="repo"></param>
        /// <param name="func"></param>
        /// <param name="logService"></param>
        /// <param name="errorMessageFunc"></param>
        /// <param name="requestId"></param>
        /// <param name="backoffDelayMs"></param>
        /// <param name="maxRetries"></param>
        /// <param name="retryOnConnectivityError"></param>
        /// <param name="retryOnAnyWebError"></param>
        /// <param name="retryStatusCodes"></param>
        /// <param name="retryExceptionTypes"></param>
        /// <returns></returns>
        public static async Task<RequestResult<T>> RequestWithRetryAsync<T>(this IBaseWebRepo repo, Func<Task<T>> func, ILogService logService, Func<string> errorMessageFunc,
            string requestId = null, int backoffDelayMs = 1000, int maxRetries = 3, bool retryOnConnectivityError = true,
            bool retryOnAnyWebError = true, List<int> retryStatusCodes = null, List<Type> retryExceptionTypes = null)
        {
            return await RequestWithRetryAsync(func, logService, errorMessageFunc, requestId, backoffDelayMs, maxRetries, retryOnConnectivityError, retryOnAnyWebError,
                retryStatusCodes, retryExceptionTypes);
        }

        /// <summary>
        /// Attempts the given request with the given settings.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <param name="logService"></param>
        /// <param name="errorMessageFunc"></param>
        /// <param name="requestId"></param>
        /// <param name="backoffDelayMs"></param>
        /// <param name="maxRetries"></param>
        /// <param name="retryOnConnectivityError"></param>
        /// <param name="retryOnAnyWebError"></param>
        /// <param name="retryStatusCodes"></param>
        /// <param name="retryExceptionTypes"></param>
        /// <returns></returns>
        public static async Task<RequestResult<T>> RequestWithRetryAsync<T>(Func<Task<T>> func, ILogService logService, Func<string> errorMessageFunc,
            string requestId = null, int backoffDelayMs = 1000, int maxRetries = 3, bool retryOnConnectivityError = true,
            bool retryOnAnyWebError = true, List<int> retryStatusCodes = null, List<Type> retryExceptionTypes = null)
        {
            var maxRetry = maxRetries;
            var currentRetry = 0;

            //Safety checks on settings
            var backoffMs = backoffDelayMs;
            if (backoffMs <= 0)
                backoffMs = 2000;

            if (retryStatusCodes == null || retryStatusCodes.Count <= 0)
                retryStatusCodes = new List<int> { 429 };

            _requestCount++;
            if (string.IsNullOrEmpty(requestId))
                requestId = _requestCount.ToString();

            Exception lastException = null;
            do
            {
                currentRetry++;
                try
                {
                    // Same rules as the string-message async overload; errorMessageFunc runs only
                    // on the paths that give up.
                    var result = await func();
                    return RequestResult<T>.Success(result);
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    if (ex is WebRepoException webRepoException)
                    {
                        //If it's a web repo exception, only retrying if we want to retry any web error, or the http status code is in the retry list.
                        if (retryOnAnyWebError || retryStatusCodes.Contains((int)webRepoException.StatusCode))
                        {
                            logService.LogMessage($"RequestId '{requestId}': Received Http '{webRepoException.StatusCode}' for request '{webRepoException.Url}'. Backing off for {backoffMs}ms.", ErrorLevel.Debug, ex);
                            await Task.Delay(backoffMs);
                        }
                        else
                        {
                            //Status code is not retryable so stop retrying.
                            var error = errorMessageFunc();
                            if (!string.IsNullOrEmpty(error))
                                logService.LogMessage($"RequestId '{requestId}': {error}", ErrorLevel.Info, ex);
                            return RequestResult<T>.Error(lastException);
                        }
                    }
                    else if (ex.IsConnectivityException())
                    {
                        //Check if it's an issue with the internet or the site being unavailable
                        if (ex is WebException webException)
                            logService.LogMessage($"RequestId '{requestId}': Connectivity error with status '{webException.Status}' while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", ErrorLevel.Debug, ex);
                        else
                            logService.LogMessage($"RequestId '{requestId}': Connectivity error while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", ErrorLevel.Debug, ex);

                        if (retryOnConnectivityError)
                        {
                            await Task.Delay(backoffMs);
                        }
                        else
                        {
                            //If we don't want to retry connectivity issues then stop retrying
                            var error = errorMessageFunc();
                            if (!string.IsNullOrEmpty(error))
                                logService.LogMessage($"RequestId '{requestId}': {error}", ErrorLevel.Info, ex);

                            return RequestResult<T>.Error(lastException);
                        }
                    }
                    else if (retryExceptionTypes != null && retryExceptionTypes.Contains(ex.GetType()))
                    {
                        //If the exception type is in the retry list, retry
                        logService.LogMessage($"RequestId '{requestId}': Received '{ex.GetType()}' while making request, retrying...", ErrorLevel.Debug, ex);
                        await Task.Delay(backoffMs);
                    }
                    else //Unrecoverable exception so stop retrying.
                    {
                        logService.LogMessage($"RequestId '{requestId}': Unrecoverable error while making request. Returning empty result..", ErrorLevel.Warning, ex);
                        var error = errorMessageFunc();
                        if (!string.IsNullOrEmpty(error))
                            logService.LogMessage($"RequestId '{requestId}': {error}", ErrorLevel.Info, ex);

                        return RequestResult<T>.Error(lastException);
                    }
                }

            } while (currentRetry < maxRetry);

            //Failed all retries so return an error result.
            logService.LogMessage($"RequestId '{requestId}': Retry Limit of '{maxRetry}' reached making request. Returning empty result.", ErrorLevel.Warning, lastException);
            var errorMessage = errorMessageFunc();
            if (!string.IsNullOrEmpty(errorMessage))
                logService.LogMessage($"RequestId '{requestId}': {errorMessage}", ErrorLevel.Info, lastException);

            return RequestResult<T>.Error(lastException);
        }
    }
}
