using Melvetor.Squid.Contract.Enums;
using System;
using System.ComponentModel;

namespace Melvetor.Squid.Net.Client.Http.Config
{
    /// <summary>
    /// Settings for fetching a token from AuthUrl with the client_credentials grant.
    /// </summary>
    public class ClientCredentialsHttpRequestAuthConfig : HttpRequestAuthConfigBase {
        public string AuthUrl { get; set; }
        public string Audience { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }

        // Backwards compatibility
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Replaced by the ClientId property. Maintained for backwards compatibility but maps to the ClientId property")]
        public string Username { get => ClientId; set => ClientId = value; }
        /// <summary>
        /// Reads and writes ClientSecret, so both names always hold the same value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Replaced by the ClientSecret property. Maintained for backwards compatibility but maps to the ClientSecret property")]
        public string Password { get => ClientSecret; set => ClientSecret = value; }

        /// <summary>
        /// This properties defaults to it's value from the parent HttpRequestConfig if set to NULL
        /// </summary>
        public HttpRequestMimeTypes? ContentType { get; set; }
        /// <summary>
        /// This properties defaults to it's value from the parent HttpRequestConfig if set to NULL
        /// </summary>
        public HttpRequestMimeTypes? Accept { get; set; }
        /// <summary>
        /// Used in place of Accept when a custom value is wanted.
        /// </summary>
        public string CustomAcceptString { get; set; }
    }
}
