namespace Melvetor.Squid.Contract.Enums
{
	/// <summary>
	/// the logging level to error to
	/// </summary>
	public enum HttpRequestClientLogLevel
	{
		/// <summary>
		/// Simple will just log the messages for retries and final failure.
		/// </summary>
		Normal,
		/// <summary>
		/// Detailed will log as well the time from request sent to response returned.
		/// </summary>
		Detailed,
	}
}
