namespace Melvetor.Squid.Contract.Enums
{
	/// <summary>
	/// The basic Http Authentication
	/// </summary>
	public enum HttpRequestAuthType
	{
		/// <summary>
		/// None is the first member and so has value 0, the default for an unset field of this
		/// type.
		/// </summary>
		None,
		/// <summary>
		/// Allows you to add your own authentication.
		/// </summary>
		Custom,
		Token,
		Basic,
		Soap,
		ApiKey,
		ClientCredentials,
		OAuth1,
		OAuth2RequestHeader,
		OAuth2QueryParam,
		/// <summary>
		/// Same as Basic
		/// </summary>
		BASIC = Basic,
		/// <summary>
		/// Same as Soap
		/// </summary>
		SOAP = Soap,
		/// <summary>
		/// Same as ApiKey
		/// </summary>
		APIKey = ApiKey,
		/// <summary>
		/// OAuth2 access token sent as a query parameter; same as OAuth2QueryParam
		/// </summary>
		OAuth2Token = OAuth2QueryParam,
		/// <summary>
		/// OAuth2 access token sent in the Authorization header; same as OAuth2RequestHeader
		/// </summary>
		OAuth2Authorization = OAuth2RequestHeader,
	}
}
