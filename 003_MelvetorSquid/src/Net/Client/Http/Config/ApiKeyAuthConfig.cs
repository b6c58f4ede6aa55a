/*
 * Auth settings holding a single API key, used for the APIKey auth type.
 */
namespace Melvetor.Squid.Net.Client.Http.Config
{
    public class ApiKeyAuthConfig : HttpRequestAuthConfigBase {
        public string ApiKey { get; set; }
    }
}
