namespace Melvetor.Squid.Contract.Enums
{
	/// <summary>
	/// The success/failure status of a request
	/// </summary>
	public enum HttpRequestClientResponseType
	{
		/// <summary>
		/// The request succeeded
		/// </summary>
		Success,
		/// <summary>
		/// Retry the request
		/// </summary>
		Retry,
		/// <summary>
		/// the response has failed
		/// </summary>
		Error,
		/// <summary>
		/// Same as Success
		/// </summary>
		Successful = Success,
		/// <summary>
		/// The server answered with a redirect
		/// </summary>
		RedirectResponse = 3
	}
}
