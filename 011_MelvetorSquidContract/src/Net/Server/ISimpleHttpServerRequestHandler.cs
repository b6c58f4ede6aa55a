using System.Net;

namespace Melvetor.Squid.Contract.Net.Server
{
	/// <summary>
	/// provides a very basic http listener that will process endpoint calls and return them base on a registration structure
	/// </summary>
	public interface ISimpleHttpServerRequestHandler
	{
		/// <summary>
		/// Tells the raiser of the event if authentication checks are required for this specific request
		/// </summary>
		bool RequiresAuthentication { get; }

		/// <summary>
		/// Handles an incoming web request toward our custom http server.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="route"></param>
		void HandleRequest(HttpListenerContext context, string route);
	}
}
