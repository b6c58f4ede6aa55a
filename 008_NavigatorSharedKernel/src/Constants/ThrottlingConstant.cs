/*
 * Fixed identity strings for throttling requests that lack an API key or carry an unknown one.
 */
namespace Navigator.SharedKernel.Constants
{
    public static class ThrottlingConstant
    {
        public const string NonApiKeyIdentity = "non-apikey";

        public const string UnknownApiKey = "unknown_api_key";
    }
}
