/*
 * Token and token type settings, used for both the OAuth2Token and OAuth2Authorization auth types.
 */
namespace Melvetor.Squid.Net.Client.Http.Config {
    public class OAuth2HttpRequestAuthConfig : HttpRequestAuthConfigBase {
        public string Token { get; set; }
        public string TokenType { get; set; }
    }
}
