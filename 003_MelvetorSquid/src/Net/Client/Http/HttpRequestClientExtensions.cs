/*
 * Extension methods on HttpRequestClient that send one request body again and again until it
 * succeeds, fails in a way not marked for retry, or runs out of attempts. Four overloads hold the
 * retry loop. They differ in whether the result is typed, with the response string deserialized
 * into T, and whether the extra error message is a string or a function. The other four pass a
 * null value and so send an empty body. Every looping overload bumps one static counter that
 * numbers calls for log lines when no request id is given. Each failure path logs and returns an
 * Error result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Lite.Utilities;
using Melvetor.Squid.Logging.Contract;
using Newtonsoft.Json;
using Melvetor.Squid.Net.Client.Http.Config;

namespace Melvetor.Squid.Net.Client.Http
{
	public static class HttpRequestClientExtensions
	{
		/// <summary>
		/// Bumped once per call of any looping overload, not once per attempt. When no request id
		/// is given, its new value becomes the id, so the third call since the class was loaded
		/// logs as '3'.
		/// </summary>
		private static long _requestCount;

		/// <summary>
		/// Makes a request with retry, this will retry on connectivity issues with a backoff
		/// </summary>
		/// <param name="retryStatusCodes">Http codes that should result in a call retry</param>
		/// <param name="retryExceptionTypes">Exception types that should result in a call retry</param>
		public static async Task<HttpRequestClientResult<T>> RequestWithRetryAsync<T>(
			this HttpRequestClient httpClient,
			object value,
			HttpRequestExtras httpRequestExtras,
			ILogService logService,
			string errorMessage = null,
			string requestId = null,
			int backoffDelayMs = 1000,
			int maxRetries = 3,
			bool retryOnConnectivityError = true,
			bool retryOnAnyWebError = true,
			List<int> retryStatusCodes = null,
			List<Type> retryExceptionTypes = null)
		{
			// maxRetries counts total sends, not extra tries after the first. The do-while sends
			// once before testing, so 3 gives at most three sends, and 0 or a negative value still
			// gives exactly one.
			int maxRetry = maxRetries;
			int currentRetry = 0;
			// The same delay comes before every retry and never grows. Zero or a negative value
			// falls back to 2000 ms, while the default 1000 is kept as given.
			int backoffMs = backoffDelayMs;
			if (backoffMs <= 0)
			{
				backoffMs = 2000;
			}

			// A caller's non-empty list replaces the default entirely, so 429 is retried only when
			// that list includes it.
			if (retryStatusCodes == null || retryStatusCodes.Count <= 0)
			{
				retryStatusCodes = new List<int> { 429 };
			}

			_requestCount++;

			// An id supplied by the caller is used as is, so several calls may share it in the
			// logs.
			if (string.IsNullOrEmpty(requestId))
			{
				requestId = _requestCount.ToString();
			}

			// The body is built once, before the loop, so every attempt sends identical text. A
			// string passes through unchanged, null becomes an empty string, and any other object
			// is serialized to JSON by the shared serializer.
			string strValue = "";
			if (value != null && value.GetType() == typeof(string))
			{
				strValue = (string)value;
			}
			else if (value != null)
			{
				strValue = NewtonsoftSerialiser.Current.SerializeObject(value);
			}

			// Holds the most recent exception, even if a later attempt got a response. If no
			// attempt threw, it stays null, and the final Error result then carries neither an
			// exception nor a response.
			Exception lastException = null;
			do
			{
				// Counted at the top so that continue, which jumps straight to the while test,
				// still uses up an attempt.
				currentRetry++;
				try
				{
					HttpRequestClientResponse response = await httpClient.SendAsync(strValue, httpRequestExtras);

					// Redirect responses are checked first and are always retried after the delay,
					// whatever their status code.
					if (response.ResponseType == Contract.Enums.HttpRequestClientResponseType.RedirectResponse)
					{
						logService.LogMessage($"RequestId '{requestId}': Received '{response.ResponseCode}=>{response.ResponseString}', Retrying request '{httpRequestExtras?.RelativeUri}'.", Contract.Enums.ErrorLevel.Debug);
						await Task.Delay(backoffMs);
						continue;
					}

					// Tested before the success check, so a listed code is retried even when its
					// response type counts as successful.
					if (retryStatusCodes.Contains((int)response.ResponseCode))
					{
						logService.LogMessage($"RequestId '{requestId}': Received Http '{response.ResponseCode}' for request '{httpRequestExtras?.RelativeUri}'. Backing off for {backoffMs}ms.", Contract.Enums.ErrorLevel.Debug);
						await Task.Delay(backoffMs);
						continue;
					}

					// Any other non-success response ends the call at once with the response
					// attached and no exception. The error body is logged as JSON at Warning
					// level.
					if (response.ResponseType != Contract.Enums.HttpRequestClientResponseType.Successful)
					{
						logService.LogMessage($"RequestId '{requestId}': Error while making request '{httpRequestExtras?.RelativeUri}'. Response Code => '{response.ResponseCode}'. Response => '{JsonConvert.SerializeObject(response.ErrorResponse)}'", Contract.Enums.ErrorLevel.Warning);
						return HttpRequestClientResult<T>.Error(response);
					}

					// The typed Success factory deserializes ResponseString into T. A body that
					// fails to parse still gives a successful result holding default(T).
					return HttpRequestClientResult<T>.Success(response);
				}
				catch (Exception ex)
				{
					lastException = ex;
					// Connectivity failures are tested first in the catch. With
					// retryOnConnectivityError set, they wait and fall through to the while test.
					// Otherwise they return at once.
					if (ex.IsConnectivityException())
					{
						// A WebException adds its Status to the log line, so the log shows what
						// kind of network failure happened.
						if (ex is WebException wex)
						{
							logService.LogMessage($"RequestId '{requestId}': Connectivity error with status '{wex.Status}' while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", Contract.Enums.ErrorLevel.Info, ex);
						}
						else
						{
							logService.LogMessage($"RequestId '{requestId}': Connectivity error while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", Contract.Enums.ErrorLevel.Info, ex);
						}

						if (retryOnConnectivityError)
						{
							await Task.Delay(backoffMs);
						}
						else
						{
							// The caller's errorMessage is logged only on paths that give up, at
							// Error level and after the Info-level detail. An empty or null
							// message skips that line.
							if (!string.IsNullOrEmpty(errorMessage))
								logService.LogMessage($"RequestId '{requestId}': {errorMessage}", Contract.Enums.ErrorLevel.Error, ex);

							return HttpRequestClientResult<T>.Error(lastException);
						}
					}
					else if (retryExceptionTypes != null && retryExceptionTypes.Contains(ex.GetType()))
					{
						// Matching uses the exact runtime type, so a subclass of a listed
						// exception type falls to the branch below and is not retried.
						logService.LogMessage($"RequestId '{requestId}': Received '{ex.GetType()}' while making request, retrying...", Contract.Enums.ErrorLevel.Info, ex);
						await Task.Delay(backoffMs);
					}
					else
					{
						// Any exception not matched above ends the call with no further attempts.
						// The result's exception is the one just caught.
						logService.LogMessage($"RequestId '{requestId}': Unrecoverable error while making request. Returning empty result..", Contract.Enums.ErrorLevel.Warning, ex);
						if (!string.IsNullOrEmpty(errorMessage))
							logService.LogMessage($"RequestId '{requestId}': {errorMessage}", Contract.Enums.ErrorLevel.Error, ex);

						return HttpRequestClientResult<T>.Error(lastException);
					}
				}
			} while (currentRetry < maxRetry);
			// Reached only after the last attempt. With maxRetries 3: attempt 1 gets 429 and
			// waits, attempt 2 throws a connectivity error and waits, and attempt 3 gets 429 and
			// waits. currentRetry is then 3, so the loop stops, and the Error result carries the
			// exception from attempt 2.
			logService.LogMessage($"RequestId '{requestId}': Retry Limit of '{maxRetry}' reached making request. Returning empty result.", Contract.Enums.ErrorLevel.Warning, lastException);
			if (!string.IsNullOrEmpty(errorMessage))
				logService.LogMessage($"RequestId '{requestId}': {errorMessage}", Contract.Enums.ErrorLevel.Error, lastException);

			return HttpRequestClientResult<T>.Error(lastException);
		}

		/// <summary>
		/// Makes a request with retry, this will retry on connectivity issues with a backoff
		/// </summary>
		/// <param name="retryStatusCodes">Http codes that should result in a call retry</param>
		/// <param name="retryExceptionTypes">Exception types that should result in a call retry</param>
		public static async Task<HttpRequestClientResult<T>> RequestWithRetryAsync<T>(
			this HttpRequestClient httpClient,
			HttpRequestExtras httpRequestExtras,
			ILogService logService,
			string errorMessage = null,
			string requestId = null,
			int backoffDelayMs = 1000,
			int maxRetries = 3,
			bool retryOnConnectivityError = true,
			bool retryOnAnyWebError = true,
			List<int> retryStatusCodes = null,
			List<Type> retryExceptionTypes = null)
		{
			// Body-less typed form: the null value becomes an empty string in the looping
			// overload, and all other settings pass through unchanged.
			return await RequestWithRetryAsync<T>(
				httpClient,
				null,
				httpRequestExtras,
				logService,
				errorMessage,
				requestId,
				backoffDelayMs,
				maxRetries,
				retryOnConnectivityError,
				retryOnAnyWebError,
				retryStatusCodes,
				retryExceptionTypes);
		}

		/// <summary>
		/// Makes a request with retry, this will retry on connectivity issues with a backoff
		/// </summary>
		/// <param name="retryStatusCodes">Http codes that should result in a call retry</param>
		/// <param name="retryExceptionTypes">Exception types that should result in a call retry</param>
		public static async Task<HttpRequestClientResult> RequestWithRetryAsync(
			this HttpRequestClient httpClient,
			object value,
			HttpRequestExtras httpRequestExtras,
			ILogService logService,
			string errorMessage = null,
			string requestId = null,
			int backoffDelayMs = 1000,
			int maxRetries = 3,
			bool retryOnConnectivityError = true,
			bool retryOnAnyWebError = true,
			List<int> retryStatusCodes = null,
			List<Type> retryExceptionTypes = null)
		{
			// Same loop as the typed overload above, but it builds the untyped
			// HttpRequestClientResult, so the response string is never deserialized and the caller
			// reads the raw response.
			int maxRetry = maxRetries;
			int currentRetry = 0;
			int backoffMs = backoffDelayMs;
			if (backoffMs <= 0)
			{
				backoffMs = 2000;
			}

			if (retryStatusCodes == null || retryStatusCodes.Count <= 0)
			{
				retryStatusCodes = new List<int> { 429 };
			}

			// Shares the static counter with the typed overloads, so generated ids run in one
			// sequence across all of them.
			_requestCount++;
			if (string.IsNullOrEmpty(requestId))
			{
				requestId = _requestCount.ToString();
			}

			string strValue = "";
			if (value != null && value.GetType() == typeof(string))
			{
				strValue = (string)value;
			}
			else if (value != null)
			{
				strValue = NewtonsoftSerialiser.Current.SerializeObject(value);
			}

			Exception lastException = null;
			do
			{
				currentRetry++;
				try
				{
					HttpRequestClientResponse response = await httpClient.SendAsync(strValue, httpRequestExtras);

					if (response.ResponseType == Contract.Enums.HttpRequestClientResponseType.RedirectResponse)
					{
						logService.LogMessage($"RequestId '{requestId}': Received '{response.ResponseCode}=>{response.ResponseString}', Retrying request '{httpRequestExtras?.RelativeUri}'.", Contract.Enums.ErrorLevel.Debug);
						await Task.Delay(backoffMs);
						continue;
					}

					// With no list given, only 429 lands here. Each such response costs one
					// attempt plus one delay.
					if (retryStatusCodes.Contains((int)response.ResponseCode))
					{
						logService.LogMessage($"RequestId '{requestId}': Received Http '{response.ResponseCode}' for request '{httpRequestExtras?.RelativeUri}'. Backing off for {backoffMs}ms.", Contract.Enums.ErrorLevel.Debug);
						await Task.Delay(backoffMs);
						continue;
					}

					if (response.ResponseType != Contract.Enums.HttpRequestClientResponseType.Successful)
					{
						logService.LogMessage($"RequestId '{requestId}': Error while making request '{httpRequestExtras?.RelativeUri}'. Response Code => '{response.ResponseCode}'. Response => '{JsonConvert.SerializeObject(response.ErrorResponse)}'", Contract.Enums.ErrorLevel.Warning);
						return HttpRequestClientResult.Error(response);
					}

					// Only the response is stored. Nothing is parsed, so an unparseable body
					// cannot be lost here.
					return HttpRequestClientResult.Success(response);
				}
				catch (Exception ex)
				{
					lastException = ex;
					if (ex.IsConnectivityException())
					{
						if (ex is WebException wex)
						{
							logService.LogMessage($"RequestId '{requestId}': Connectivity error with status '{wex.Status}' while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", Contract.Enums.ErrorLevel.Info, ex);
						}
						else
						{
							logService.LogMessage($"RequestId '{requestId}': Connectivity error while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", Contract.Enums.ErrorLevel.Info, ex);
						}

						if (retryOnConnectivityError)
						{
							// After this delay the catch ends and control reaches the while test,
							// which decides whether another send happens.
							await Task.Delay(backoffMs);
						}
						else
						{
							if (!string.IsNullOrEmpty(errorMessage))
								logService.LogMessage($"RequestId '{requestId}': {errorMessage}", Contract.Enums.ErrorLevel.Error, ex);

							return HttpRequestClientResult.Error(lastException);
						}
					}
					else if (retryExceptionTypes != null && retryExceptionTypes.Contains(ex.GetType()))
					{
						logService.LogMessage($"RequestId '{requestId}': Received '{ex.GetType()}' while making request, retrying...", Contract.Enums.ErrorLevel.Info, ex);
						await Task.Delay(backoffMs);
					}
					else
					{
						logService.LogMessage($"RequestId '{requestId}': Unrecoverable error while making request. Returning empty result..", Contract.Enums.ErrorLevel.Warning, ex);
						if (!string.IsNullOrEmpty(errorMessage))
							logService.LogMessage($"RequestId '{requestId}': {errorMessage}", Contract.Enums.ErrorLevel.Error, ex);

						return HttpRequestClientResult.Error(lastException);
					}
				}
			} while (currentRetry < maxRetry);

			logService.LogMessage($"RequestId '{requestId}': Retry Limit of '{maxRetry}' reached making request. Returning empty result.", Contract.Enums.ErrorLevel.Warning, lastException);
			if (!string.IsNullOrEmpty(errorMessage))
				logService.LogMessage($"RequestId '{requestId}': {errorMessage}", Contract.Enums.ErrorLevel.Error, lastException);

			// As in the typed path, the exception is null when every attempt ended on a redirect
			// or a listed status code.
			return HttpRequestClientResult.Error(lastException);
		}

		/// <summary>
		/// Makes a request with retry, this will retry on connectivity issues with a backoff
		/// </summary>
		/// <param name="retryStatusCodes">Http codes that should result in a call retry</param>
		/// <param name="retryExceptionTypes">Exception types that should result in a call retry</param>
		public static async Task<HttpRequestClientResult> RequestWithRetryAsync(
			this HttpRequestClient httpClient,
			HttpRequestExtras httpRequestExtras,
			ILogService logService,
			string errorMessage = null,
			string requestId = null,
			int backoffDelayMs = 1000,
			int maxRetries = 3,
			bool retryOnConnectivityError = true,
			bool retryOnAnyWebError = true,
			List<int> retryStatusCodes = null,
			List<Type> retryExceptionTypes = null)
		{
			// Body-less untyped form. The empty body and every retry setting come from the looping
			// overload.
			return await RequestWithRetryAsync(
				httpClient,
				null,
				httpRequestExtras,
				logService,
				errorMessage,
				requestId,
				backoffDelayMs,
				maxRetries,
				retryOnConnectivityError,
				retryOnAnyWebError,
				retryStatusCodes,
				retryExceptionTypes);
		}

		/// <summary>
		/// Makes a request with retry, this will retry on connectivity issues with a backoff
		/// </summary>
		/// <param name="retryStatusCodes">Http codes that should result in a call retry</param>
		/// <param name="retryExceptionTypes">Exception types that should result in a call retry</param>
		public static async Task<HttpRequestClientResult<T>> RequestWithRetryAsync<T>(
			this HttpRequestClient httpClient,
			object value,
			HttpRequestExtras httpRequestExtras,
			ILogService logService,
			Func<string> errorMessageFunc,
			string requestId = null,
			int backoffDelayMs = 1000,
			int maxRetries = 3,
			bool retryOnConnectivityError = true,
			bool retryOnAnyWebError = true,
			List<int> retryStatusCodes = null,
			List<Type> retryExceptionTypes = null)
		{
			// Same loop as the first typed overload. The only difference is that the extra error
			// message comes from errorMessageFunc, which runs only on the three giving-up paths,
			// so building the message costs nothing when the call succeeds or keeps retrying.
			int maxRetry = maxRetries;
			int currentRetry = 0;
			int backoffMs = backoffDelayMs;
			if (backoffMs <= 0)
			{
				backoffMs = 2000;
			}

			if (retryStatusCodes == null || retryStatusCodes.Count <= 0)
			{
				retryStatusCodes = new List<int> { 429 };
			}

			_requestCount++;

			if (string.IsNullOrEmpty(requestId))
			{
				requestId = _requestCount.ToString();
			}

			string strValue = "";
			if (value != null && value.GetType() == typeof(string))
			{
				strValue = (string)value;
			}
			else if (value != null)
			{
				strValue = NewtonsoftSerialiser.Current.SerializeObject(value);
			}

			Exception lastException = null;
			do
			{
				currentRetry++;
				try
				{
					// SendAsync is awaited inside the try, so any exception it throws reaches the
					// catch below and is sorted into retry or give-up.
					HttpRequestClientResponse response = await httpClient.SendAsync(strValue, httpRequestExtras);

					if (response.ResponseType == Contract.Enums.HttpRequestClientResponseType.RedirectResponse)
					{
						logService.LogMessage($"RequestId '{requestId}': Received '{response.ResponseCode}=>{response.ResponseString}', Retrying request '{httpRequestExtras?.RelativeUri}'.", Contract.Enums.ErrorLevel.Debug);
						await Task.Delay(backoffMs);
						continue;
					}

					if (retryStatusCodes.Contains((int)response.ResponseCode))
					{
						logService.LogMessage($"RequestId '{requestId}': Received Http '{response.ResponseCode}' for request '{httpRequestExtras?.RelativeUri}'. Backing off for {backoffMs}ms.", Contract.Enums.ErrorLevel.Debug);
						await Task.Delay(backoffMs);
						continue;
					}

					if (response.ResponseType != Contract.Enums.HttpRequestClientResponseType.Successful)
					{
						logService.LogMessage($"RequestId '{requestId}': Error while making request '{httpRequestExtras?.RelativeUri}'. Response Code => '{response.ResponseCode}'. Response => '{JsonConvert.SerializeObject(response.ErrorResponse)}'", Contract.Enums.ErrorLevel.Warning);
						return HttpRequestClientResult<T>.Error(response);
					}

					return HttpRequestClientResult<T>.Success(response);
				}
				catch (Exception ex)
				{
					lastException = ex;
					if (ex.IsConnectivityException())
					{
						if (ex is WebException wex)
						{
							logService.LogMessage($"RequestId '{requestId}': Connectivity error with status '{wex.Status}' while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", Contract.Enums.ErrorLevel.Info, ex);
						}
						else
						{
							logService.LogMessage($"RequestId '{requestId}': Connectivity error while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", Contract.Enums.ErrorLevel.Info, ex);
						}

						if (retryOnConnectivityError)
						{
							await Task.Delay(backoffMs);
						}
						else
						{
							// errorMessageFunc is invoked with no null check, so it must be set
							// whenever a giving-up path can be reached. An empty or null return
							// skips the Error log line.
							string s = errorMessageFunc.Invoke();
							if (!string.IsNullOrEmpty(s))
								logService.LogMessage($"RequestId '{requestId}': {s}", Contract.Enums.ErrorLevel.Error, ex);

							return HttpRequestClientResult<T>.Error(lastException);
						}
					}
					else if (retryExceptionTypes != null && retryExceptionTypes.Contains(ex.GetType()))
					{
						logService.LogMessage($"RequestId '{requestId}': Received '{ex.GetType()}' while making request, retrying...", Contract.Enums.ErrorLevel.Info, ex);
						await Task.Delay(backoffMs);
					}
					else
					{
						logService.LogMessage($"RequestId '{requestId}': Unrecoverable error while making request. Returning empty result..", Contract.Enums.ErrorLevel.Warning, ex);
						// Invoked here once, after the Warning line, so the function sees the
						// call's final state.
						string s = errorMessageFunc.Invoke();
						if (!string.IsNullOrEmpty(s))
							logService.LogMessage($"RequestId '{requestId}': {s}", Contract.Enums.ErrorLevel.Error, ex);

						return HttpRequestClientResult<T>.Error(lastException);
					}
				}
			} while (currentRetry < maxRetry);
			logService.LogMessage($"RequestId '{requestId}': Retry Limit of '{maxRetry}' reached making request. Returning empty result.", Contract.Enums.ErrorLevel.Warning, lastException);
			// Runs once after the retry-limit warning, even when lastException is null because no
			// attempt threw.
			string message = errorMessageFunc.Invoke();
			if (!string.IsNullOrEmpty(message))
				logService.LogMessage($"RequestId '{requestId}': {message}", Contract.Enums.ErrorLevel.Error, lastException);

			return HttpRequestClientResult<T>.Error(lastException);
		}

		/// <summary>
		/// Makes a request with retry, this will retry on connectivity issues with a backoff
		/// </summary>
		/// <param name="retryStatusCodes">Http codes that should result in a call retry</param>
		/// <param name="retryExceptionTypes">Exception types that should result in a call retry</param>
		public static async Task<HttpRequestClientResult<T>> RequestWithRetryAsync<T>(
			this HttpRequestClient httpClient,
			HttpRequestExtras httpRequestExtras,
			ILogService logService,
			Func<string> errorMessageFunc,
			string requestId = null,
			int backoffDelayMs = 1000,
			int maxRetries = 3,
			bool retryOnConnectivityError = true,
			bool retryOnAnyWebError = true,
			List<int> retryStatusCodes = null,
			List<Type> retryExceptionTypes = null)
		{
			// Body-less typed form that takes a message function. The null value is sent as an
			// empty string.
			return await RequestWithRetryAsync<T>(
				httpClient,
				null,
				httpRequestExtras,
				logService,
				errorMessageFunc,
				requestId,
				backoffDelayMs,
				maxRetries,
				retryOnConnectivityError,
				retryOnAnyWebError,
				retryStatusCodes,
				retryExceptionTypes);
		}

		/// <summary>
		/// Makes a request with retry, this will retry on connectivity issues with a backoff
		/// </summary>
		/// <param name="retryStatusCodes">Http codes that should result in a call retry</param>
		/// <param name="retryExceptionTypes">Exception types that should result in a call retry</param>
		public static async Task<HttpRequestClientResult> RequestWithRetryAsync(
			this HttpRequestClient httpClient,
			object value,
			HttpRequestExtras httpRequestExtras,
			ILogService logService,
			Func<string> errorMessageFunc,
			string requestId = null,
			int backoffDelayMs = 1000,
			int maxRetries = 3,
			bool retryOnConnectivityError = true,
			bool retryOnAnyWebError = true,
			List<int> retryStatusCodes = null,
			List<Type> retryExceptionTypes = null)
		{
			// Untyped loop that takes a message function. Results hold only the raw response and
			// are never deserialized.
			int maxRetry = maxRetries;
			int currentRetry = 0;
			int backoffMs = backoffDelayMs;
			if (backoffMs <= 0)
			{
				backoffMs = 2000;
			}

			if (retryStatusCodes == null || retryStatusCodes.Count <= 0)
			{
				retryStatusCodes = new List<int> { 429 };
			}

			_requestCount++;
			if (string.IsNullOrEmpty(requestId))
			{
				requestId = _requestCount.ToString();
			}

			string strValue = "";
			if (value != null && value.GetType() == typeof(string))
			{
				strValue = (string)value;
			}
			else if (value != null)
			{
				strValue = NewtonsoftSerialiser.Current.SerializeObject(value);
			}

			Exception lastException = null;
			do
			{
				currentRetry++;
				try
				{
					HttpRequestClientResponse response = await httpClient.SendAsync(strValue, httpRequestExtras);

					if (response.ResponseType == Contract.Enums.HttpRequestClientResponseType.RedirectResponse)
					{
						logService.LogMessage($"RequestId '{requestId}': Received '{response.ResponseCode}=>{response.ResponseString}', Retrying request '{httpRequestExtras?.RelativeUri}'.", Contract.Enums.ErrorLevel.Debug);
						await Task.Delay(backoffMs);
						continue;
					}

					// Listed codes, or 429 by default, are retried here before the success test,
					// just as in the other looping overloads.
					if (retryStatusCodes.Contains((int)response.ResponseCode))
					{
						logService.LogMessage($"RequestId '{requestId}': Received Http '{response.ResponseCode}' for request '{httpRequestExtras?.RelativeUri}'. Backing off for {backoffMs}ms.", Contract.Enums.ErrorLevel.Debug);
						await Task.Delay(backoffMs);
						continue;
					}

					if (response.ResponseType != Contract.Enums.HttpRequestClientResponseType.Successful)
					{
						logService.LogMessage($"RequestId '{requestId}': Error while making request '{httpRequestExtras?.RelativeUri}'. Response Code => '{response.ResponseCode}'. Response => '{JsonConvert.SerializeObject(response.ErrorResponse)}'", Contract.Enums.ErrorLevel.Warning);
						// Ends the call without trying again. The response is attached so the
						// caller can inspect its code and error body.
						return HttpRequestClientResult.Error(response);
					}

					return HttpRequestClientResult.Success(response);
				}
				catch (Exception ex)
				{
					lastException = ex;
					if (ex.IsConnectivityException())
					{
						if (ex is WebException wex)
						{
							logService.LogMessage($"RequestId '{requestId}': Connectivity error with status '{wex.Status}' while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", Contract.Enums.ErrorLevel.Info, ex);
						}
						else
						{
							logService.LogMessage($"RequestId '{requestId}': Connectivity error while making request, {(retryOnConnectivityError ? "retrying..." : "returning empty result..")}", Contract.Enums.ErrorLevel.Info, ex);
						}

						if (retryOnConnectivityError)
						{
							await Task.Delay(backoffMs);
						}
						else
						{
							// Evaluated only here, in the giving-up branch, so the message can
							// describe the failure at the moment it happens.
							string s = errorMessageFunc.Invoke();
							if (!string.IsNullOrEmpty(s))
								logService.LogMessage($"RequestId '{requestId}': {s}", Contract.Enums.ErrorLevel.Error, ex);

							return HttpRequestClientResult.Error(lastException);
						}
					}
					else if (retryExceptionTypes != null && retryExceptionTypes.Contains(ex.GetType()))
					{
						logService.LogMessage($"RequestId '{requestId}': Received '{ex.GetType()}' while making request, retrying...", Contract.Enums.ErrorLevel.Info, ex);
						await Task.Delay(backoffMs);
					}
					else
					{
						logService.LogMessage($"RequestId '{requestId}': Unrecoverable error while making request. Returning empty result..", Contract.Enums.ErrorLevel.Warning, ex);
						string s = errorMessageFunc.Invoke();
						if (!string.IsNullOrEmpty(s))
							logService.LogMessage($"RequestId '{requestId}': {s}", Contract.Enums.ErrorLevel.Error, ex);

						return HttpRequestClientResult.Error(lastException);
					}
				}
			} while (currentRetry < maxRetry);

			logService.LogMessage($"RequestId '{requestId}': Retry Limit of '{maxRetry}' reached making request. Returning empty result.", Contract.Enums.ErrorLevel.Warning, lastException);
			// The function is called here once, after the retry-limit warning, and its output is
			// logged only when non-empty.
			string message = errorMessageFunc.Invoke();
			if (!string.IsNullOrEmpty(message))
				logService.LogMessage($"RequestId '{requestId}': {message}", Contract.Enums.ErrorLevel.Error, lastException);


			return HttpRequestClientResult.Error(lastException);
		}

		/// <summary>
		/// Makes a request with retry, this will retry on connectivity issues with a backoff
		/// </summary>
		/// <param name="retryStatusCodes">Http codes that should result in a call retry</param>
		/// <param name="retryExceptionTypes">Exception types that should result in a call retry</param>
		public static async Task<HttpRequestClientResult> RequestWithRetryAsync(
			this HttpRequestClient httpClient,
			HttpRequestExtras httpRequestExtras,
			ILogService logService,
			Func<string> errorMessageFunc,
			string requestId = null,
			int backoffDelayMs = 1000,
			int maxRetries = 3,
			bool retryOnConnectivityError = true,
			bool retryOnAnyWebError = true,
			List<int> retryStatusCodes = null,
			List<Type> retryExceptionTypes = null)
		{
			// Body-less untyped form that takes a message function. It delegates everything to the
			// looping overload with a null value.
			return await RequestWithRetryAsync(
				httpClient,
				null,
				httpRequestExtras,
				logService,
				errorMessageFunc,
				requestId,
				backoffDelayMs,
				maxRetries,
				retryOnConnectivityError,
				retryOnAnyWebError,
				retryStatusCodes,
				retryExceptionTypes);
		}
	}
}
