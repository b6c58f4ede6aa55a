namespace Torrimex.Client.Contract.Crypto
{
    /// <summary>
    ///     Compute a SHA256 HMAC hash.
    ///     Used in BLU sensor SAS authentication, and WEB API SSO authentication tokens.
    /// </summary>
    public interface ISha256HashService
    {
        /// <summary>
        /// Apply the SHA256 HMAC algorithm on the given string, using the provided
        /// secret key.
        /// </summary>
        string GenerateHash(string secret, string data);

        /// <summary>
        /// Builds a BLU request signature from app id, HTTP method, request URI and shared key.
        /// </summary>
        string GenerateBluSignature(string appId, string requestHttpMethod, string requestUri, string sharedKey);
    }
}
