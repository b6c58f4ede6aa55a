/*
 * Result objects that carry a response, a success flag and an optional exception. The generic form
 * adds a value deserialized from the response body. Both are created only through their static
 * factory methods.
 */
using Melvetor.Squid.Lite.Utilities;
using System;

namespace Melvetor.Squid.Net.Client.Http
{
	public class HttpRequestClientResult<T> : HttpRequestClientResult
	{
		public T ReturnValue { get; private set; }

		private HttpRequestClientResult(HttpRequestClientResponse response, T value, bool isSuccess, Exception exception = null)
			: base(response, isSuccess, exception)
		{
			ReturnValue = value;
		}

		public static HttpRequestClientResult<T> Success(HttpRequestClientResponse response, T value)
		{
			return new HttpRequestClientResult<T>(response, value, true);
		}

		public static HttpRequestClientResult<T> Success(HttpRequestClientResponse response)
		{
			// An empty body leaves default(T). A body that fails to parse is dropped silently, so
			// IsSuccess stays true with a default value.
			var result = default(T);
			if (!string.IsNullOrEmpty(response.ResponseString))
			{
				try
				{
					result = NewtonsoftSerialiser.Current.DeserializeObject<T>(response.ResponseString);
				}
				catch (Exception)
				{
				}
			}

			return new HttpRequestClientResult<T>(response, result, true);
		}

		public static HttpRequestClientResult<T> Error(HttpRequestClientResponse response, Exception exception = null)
		{
			return new HttpRequestClientResult<T>(response, default(T), false, exception);
		}

		/// <summary>
		/// Used when there is no response, so Response is null and ReturnValue is default.
		/// </summary>
		public static HttpRequestClientResult<T> Error(Exception exception = null)
		{
			return new HttpRequestClientResult<T>(null, default(T), false, exception);
		}
	}

	public class HttpRequestClientResult
	{
		public HttpRequestClientResponse Response { get; private set; }
		public bool IsSuccess { get; private set; }
		/// <summary>
		/// Worked out on each read, and null when no exception was stored.
		/// </summary>
		public Type ExceptionType => Exception?.GetType();
		public Exception Exception { get; private set; }

		/// <summary>
		/// Protected, so only the factory methods and the generic subclass can create results.
		/// </summary>
		protected HttpRequestClientResult(HttpRequestClientResponse response, bool isSuccess, Exception exception = null)
		{
			Response = response;
			IsSuccess = isSuccess;
			Exception = exception;
		}

		public static HttpRequestClientResult Success(HttpRequestClientResponse response)
		{
			return new HttpRequestClientResult(response, true);
		}

		public static HttpRequestClientResult Error(HttpRequestClientResponse response, Exception exception = null)
		{
			return new HttpRequestClientResult(response, false, exception);
		}

		public static HttpRequestClientResult Error(Exception exception = null)
		{
			return new HttpRequestClientResult(null, false, exception);
		}
	}
}
