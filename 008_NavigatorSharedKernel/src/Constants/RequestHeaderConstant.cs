/*
 * Names the request header, ApiKey, that carries the caller's API key.
 */
namespace Navigator.SharedKernel.Constants
{
    public static class RequestHeaderConstant
    {
        public const string ApiKey = "ApiKey";
    }
}
