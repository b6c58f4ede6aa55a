/*
 * Empty common base of the typed auth configs; GetAuthConfig requires T to derive from it.
 */
namespace Melvetor.Squid.Net.Client.Http.Config
{
    public abstract class HttpRequestAuthConfigBase
    {
    }
}
