/*
 * Settings for OAuth1 signing: consumer key and secret, access token and secret, and the RestSharp
 * signature method; picked for the OAuth1 auth type.
 */
using RestSharp.Authenticators.OAuth;

namespace Melvetor.Squid.Net.Client.Http.Config {
    public class OAuth1HttpRequestAuthConfig : HttpRequestAuthConfigBase {
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string AccessToken { get; set; }
        public string AccessTokenSecret { get; set; }
        public OAuthSignatureMethod SignatureMethod { get; set; }
    }
}
