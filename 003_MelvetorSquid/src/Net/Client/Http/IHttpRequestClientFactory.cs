/*
 * Creates the three HttpRequestClient variants from a config and an optional authenticator
 * function. Every client gets the one logger that the factory was built with.
 */
using System;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Net.Client.Http.Config;
using RestSharp.Authenticators;

namespace Melvetor.Squid.Net.Client.Http
{
	public interface IHttpRequestClientFactory
	{
		HttpRequestClient CreateClient(HttpRequestConfig config, Func<IAuthenticator> authenticatorFunc = null);

		HttpRequestClient<TRequestBody> CreateClient<TRequestBody>(HttpRequestConfig config, Func<IAuthenticator> authenticatorFunc = null);

		HttpRequestClient<TRequestBody, TResponse> CreateClient<TRequestBody, TResponse>(HttpRequestConfig config, Func<IAuthenticator> authenticatorFunc = null);
	}

	public class HttpRequestClientFactory : IHttpRequestClientFactory
	{
		/// <summary>
		/// Set once in the constructor and handed to every client this factory creates.
		/// </summary>
		private readonly ILogService _logger;

		public HttpRequestClientFactory(ILogService logger)
		{
			_logger = logger;
		}

		/// <summary>
		/// The authenticator function is passed straight to the client's constructor, so a null
		/// function reaches the client unchanged.
		/// </summary>
		public HttpRequestClient CreateClient(HttpRequestConfig config, Func<IAuthenticator> authenticatorFunc = null)
		{
			return new HttpRequestClient(config, _logger, authenticatorFunc);
		}

		public HttpRequestClient<TRequestBody> CreateClient<TRequestBody>(HttpRequestConfig config, Func<IAuthenticator> authenticatorFunc = null)
		{
			return new HttpRequestClient<TRequestBody>(config, _logger, authenticatorFunc);
		}

		/// <summary>
		/// Both type arguments go straight to the client's constructor, and the factory adds only
		/// its shared logger.
		/// </summary>
		public HttpRequestClient<TRequestBody, TResponse> CreateClient<TRequestBody, TResponse>(HttpRequestConfig config, Func<IAuthenticator> authenticatorFunc = null)
		{
			return new HttpRequestClient<TRequestBody, TResponse>(config, _logger, authenticatorFunc);
		}
	}
}
