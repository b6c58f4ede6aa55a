namespace Melvetor.Squid.Contract.Enums
{
	/// <summary>
	/// Different Authentication Types for the Simple Http Server
	/// </summary>
	public enum SimpleHttpServerAuthType
	{
		/// <summary>
		/// No authentication required (handlers that require authentication will still reject requests)
		/// </summary>
		None,
		/// <summary>
		/// GEt token from request header to validate against in request string
		/// </summary>
		Token,
		/// <summary>
		/// Validate username password against passed colon separated string base64 encoded
		/// </summary>
		Basic,
	}
}
