using System.Collections.Generic;
using System.Net;

namespace Melvetor.Squid.Contract.Net.Server
{
	/// <summary>
	/// Provides a response for a simple http server handler request
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class SimpleHttpServerHandlerResponse<T>
	{
		/// <summary>
		/// the response data to be sent to the request client
		/// </summary>
		public T ResponseData { get; set; }

		/// <summary>
		/// the response status code to send to the request client
		/// </summary>
		public HttpStatusCode ResponseCode { get; set; }

		/// <summary>
		/// A dictionary of headers to be used for the response
		/// </summary>
		public Dictionary<string, string> ResponseHeaders { get; set; } = new Dictionary<string, string>();

		/// <summary>
		/// Instantiates the request response with just a string resposne
		/// </summary>
		/// <param name="data"></param>
		/// <param name="resultCode"></param>
		public SimpleHttpServerHandlerResponse(T data, HttpStatusCode resultCode = HttpStatusCode.OK)
		{
			// The default empty header dictionary is kept here, so callers may add headers
			// straight away without creating one.
			ResponseCode = resultCode;
			ResponseData = data;
		}

		/// <summary>
		/// Instantiates the request response with response headers
		/// </summary>
		/// <param name="data"></param>
		/// <param name="headers"></param>
		/// <param name="resultCode"></param>
		public SimpleHttpServerHandlerResponse(T data, Dictionary<string, string> headers, HttpStatusCode resultCode = HttpStatusCode.OK)
		{
			// The caller's dictionary replaces the default empty one rather than being copied, so
			// a null argument leaves ResponseHeaders null and later edits to that dictionary show
			// up here.
			ResponseHeaders = headers;
			ResponseCode = resultCode;
			ResponseData = data;
		}
	}
}
