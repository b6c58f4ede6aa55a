using System.ComponentModel;

namespace Melvetor.Squid.Contract.Enums
{
	/// <summary>
	/// Http request mime types.  Use custom if you would like to define your own.
	/// </summary>
	public enum HttpRequestMimeTypes
    {
		/// <summary>
		/// Basic utf-8 text
		/// </summary>
		[Description("text/plain;charset=UTF-8")]
		Text,
		/// <summary>
		/// JSON data
		/// </summary>
		[Description("application/json;charset=UTF-8")]
		Json,
		/// <summary>
		/// XML data
		/// </summary>
		[Description("application/xml;charset=UTF-8")]
		Xml,
		/// <summary>
		/// Custom mime type to be defined in the rule structure
		/// </summary>
		[Description("custom")]
		Custom,
		/// <summary>
		/// raw file data
		/// </summary>
		[Description("application/octet-stream")]
		File,
		/// <summary>
		/// html form data
		/// </summary>
		[Description("application/x-www-form-urlencoded")]
		UrlEncoded,
		/// <summary>
		/// Same as Json
		/// </summary>
		[Description("application/json;charset=UTF-8")]
		JSON = Json,
		/// <summary>
		/// Same as Xml
		/// </summary>
		[Description("application/xml;charset=UTF-8")]
		XML = Xml,
		/// <summary>
		/// Same as UrlEncoded
		/// </summary>
		[Description("application/x-www-form-urlencoded")]
		URLEncoded = UrlEncoded,
		/// <summary>
		/// Same as Custom: the caller's own string is used
		/// </summary>
		[Description("custom")]
		CustomAccept = Custom,
		/// <summary>
		/// multipart form data
		/// </summary>
		[Description("multipart/form-data")]
		FormData = 6
	}
}
