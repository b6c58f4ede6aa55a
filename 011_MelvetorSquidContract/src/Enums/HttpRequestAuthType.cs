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
	}
}
