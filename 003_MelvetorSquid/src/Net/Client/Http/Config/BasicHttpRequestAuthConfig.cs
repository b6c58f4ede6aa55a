/*
 * Username and password auth settings, the class LoadDynamicAuthConfig picks for the BASIC auth
 * type.
 */
using Melvetor.Squid.Contract.Enums;
using RestSharp.Authenticators.OAuth;

namespace Melvetor.Squid.Net.Client.Http.Config
{
    public class BasicHttpRequestAuthConfig : HttpRequestAuthConfigBase {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
