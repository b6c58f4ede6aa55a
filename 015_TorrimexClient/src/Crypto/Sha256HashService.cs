using System;
using System.Security.Cryptography;
using System.Text;
using Torrimex.Client.Contract.Crypto;

namespace Torrimex.Client.Crypto
{
    /// <summary>
    /// SHA256 HMAC hashes as base64 text, keyed by a UTF-8 secret.
    /// </summary>
    public class Sha256HashService : ISha256HashService
    {
        /// <summary>
        /// HMAC-SHA256 of the UTF-8 data keyed by the UTF-8 secret, as base64.
        /// </summary>
        public string GenerateHash(string secret, string data)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret ?? string.Empty)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data ?? string.Empty)));
            }
        }

        /// <summary>
        /// Signs the app id, the upper-case HTTP method and the lower-case escaped request URI
        /// with the shared key.
        /// </summary>
        public string GenerateBluSignature(string appId, string requestHttpMethod, string requestUri, string sharedKey)
        {
            var data = appId + requestHttpMethod?.ToUpperInvariant() + Uri.EscapeDataString(requestUri ?? string.Empty).ToLowerInvariant();
            return GenerateHash(sharedKey, data);
        }
    }
}
