/*
 * Single token setting, the class picked for the Token auth type.
 */
namespace Melvetor.Squid.Net.Client.Http.Config
{
    public class TokenHttpRequestAuthConfig : HttpRequestAuthConfigBase {
        public string Token { get; set; }
    }
}
