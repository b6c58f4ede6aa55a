// Stand-in for the Torrimex server (not here): issues and checks JWT-shaped tokens carrying the
// claims the client reads (rampauth/userid, rampauth/personId, rampauth/agentid,
// rampauth/clientId, exp).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace TorrimexServer
{
    /// <summary>
    /// Tokens are header.payload.signature; the payload is standard base64 without padding (no
    /// '-' or '_'), and the signature is an HMAC-SHA256 over the first two parts with a key made
    /// at start, so tokens die with the server.
    /// </summary>
    public class TokenService
    {
        public const string UserClaim = "rampauth/userid";
        public const string PersonClaim = "rampauth/personId";
        public const string AgentClaim = "rampauth/agentid";
        public const string OrganisationClaim = "rampauth/clientId";
        private readonly byte[] _key = RandomNumberGenerator.GetBytes(32);
        private readonly TimeSpan _lifetime;

        public TokenService(TimeSpan lifetime)
        {
            _lifetime = lifetime;
        }

        /// <summary>
        /// Makes a token; kind is "access" or "refresh" (refresh tokens live eight times longer).
        /// </summary>
        public string Create(IDictionary<string, string> claims, string kind)
        {
            var payload = new Dictionary<string, object>();
            foreach (var claim in claims)
            {
                payload[claim.Key] = claim.Value;
            }

            var lifetime = kind == "refresh" ? TimeSpan.FromTicks(_lifetime.Ticks * 8) : _lifetime;
            payload["exp"] = DateTimeOffset.UtcNow.Add(lifetime).ToUnixTimeSeconds();
            payload["iat"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            payload["typ"] = kind;
            var head = Encode(JsonSerializer.SerializeToUtf8Bytes(new { alg = "HS256", typ = "JWT" }));
            var body = Encode(JsonSerializer.SerializeToUtf8Bytes(payload));
            return head + "." + body + "." + Sign(head + "." + body);
        }

        /// <summary>
        /// Returns the claims of a well-signed, unexpired token of the given kind, else null.
        /// </summary>
        public Dictionary<string, string> Validate(string token, string kind)
        {
            var parts = token?.Split('.');
            if (parts == null || parts.Length != 3
                || !CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(parts[2]), Encoding.ASCII.GetBytes(Sign(parts[0] + "." + parts[1]))))
            {
                return null;
            }

            var payload = parts[1] + new string('=', (4 - parts[1].Length % 4) % 4);
            var claims = new Dictionary<string, string>();
            using (var document = JsonDocument.Parse(Convert.FromBase64String(payload)))
            {
                foreach (var property in document.RootElement.EnumerateObject())
                {
                    claims[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
                }
            }

            if (!claims.TryGetValue("typ", out var typ) || typ != kind
                || !long.TryParse(claims["exp"], out var exp) || DateTimeOffset.FromUnixTimeSeconds(exp) <= DateTimeOffset.UtcNow)
            {
                return null;
            }

            return claims;
        }

        private static string Encode(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=');

        private string Sign(string text)
        {
            using (var hmac = new HMACSHA256(_key))
            {
                return Encode(hmac.ComputeHash(Encoding.ASCII.GetBytes(text)));
            }
        }
    }
}
