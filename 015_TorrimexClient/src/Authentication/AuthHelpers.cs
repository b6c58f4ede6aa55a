/*
 * Reads claims from the payload segment of a dot-separated JWT-style token. GetClaimFromToken
 * decodes the second segment from base64url into JSON and returns the named claim as a string. The
 * typed getters call it with a fixed claim name and convert the text to a Guid or, for expiry, to
 * a UTC DateTime counted in seconds from the Unix epoch. HasExpired builds on the expiry getter
 * and reports any failure as expired. All members are static and share only the constant claim
 * names and the epoch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvetor.Squid.Lite.Extensions;
using System.Text;
using Newtonsoft.Json;

namespace Torrimex.Client.Authentication
{
    public static class AuthHelpers
    {
        public const string PersonClaim = "rampauth/personId";
        public const string AgentClaim = "rampauth/agentid";
        public const string UserClaim = "rampauth/userid";
        public const string OrganisationClaim = "rampauth/clientId";
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public const string ExpiryClaim = "exp";

        public static string GetClaimFromToken(string token, string claim)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw new InvalidOperationException($"AuthHelper: invalid token format - empty/null");
            }

            // Only the second segment is read, but at least three segments are required, so a
            // two-segment token "a.b" throws even though its payload is present.
            var parts = token.Split('.');
            if (parts.Length < 3)
            {
                throw new InvalidOperationException($"AuthHelper: invalid token format");
            }

            // Converts base64url to standard base64 and restores the padding the encoding drops: a
            // 10-character payload gives offset 2, so "==" is appended to reach 12.
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            var offset = payload.Length % 4;
            if (offset > 0)
            {
                payload += new string('=', (4 - offset));
            }

            var dataBytes = Convert.FromBase64String(payload);
            var dataString = Encoding.UTF8.GetString(dataBytes);

            var tokenDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(dataString);
            // The key match is exact and case-sensitive, so "rampauth/agentid" does not find
            // "rampauth/agentId". A missing key gives a default pair, which is treated as absent.
            var personIdToken = tokenDictionary.FirstOrDefault(bp => bp.Key == claim);
            if (!personIdToken.IsDefault())
            {
                return personIdToken.Value.ToString();
            }

            throw new InvalidOperationException($"AuthHelper: Couldn't get '{claim}' from token");
        }

        public static Guid GetPersonIdFromToken(string token)
        {   
            var strPersonId = GetClaimFromToken(token, PersonClaim);

            if (Guid.TryParse(strPersonId, out var personId))
            {
                return personId;
            }
            
            throw new InvalidOperationException($"AuthHelper: Couldn't get 'rampauth/personId' from token");
        }

        public static Guid GetUserIdFromToken(string token)
        {
            var strUserId = GetClaimFromToken(token, UserClaim);

            if (Guid.TryParse(strUserId, out var userId))
            {
                return userId;
            }
            
            throw new InvalidOperationException($"AuthHelper: Couldn't get 'rampauth/userid' from token");
        }

        public static Guid GetAgentIdFromToken(string token)
        {
            var strAgentId = GetClaimFromToken(token, AgentClaim);

            if (Guid.TryParse(strAgentId, out var agentId))
            {
                return agentId;
            }

            throw new InvalidOperationException($"AuthHelper: Couldn't get 'rampauth/agentid' from token");
        }
       public static Guid GetOrganisationIdFromToken(string token)
        {
            var strClientId = GetClaimFromToken(token, OrganisationClaim);

            if (Guid.TryParse(strClientId, out var orgId))
            {
                return orgId;
            }
            
            throw new InvalidOperationException($"AuthHelper: Couldn't get 'rampauth/clientId' from token");
        }

       public static DateTime GetExpiryUtcDateTimeFromToken(string token)
        {
            var strTimeStamp = GetClaimFromToken(token, ExpiryClaim);

            // The exp value is seconds since the Unix epoch, so 3600 becomes one hour after it.
            // Parsing to double keeps any fractional seconds.
            if (double.TryParse(strTimeStamp, out var timeStamp))
            {
                return epoch.AddSeconds(timeStamp);
            }

            throw new InvalidOperationException($"AuthHelper: Couldn't get 'exp' from token");
        }

        public static bool HasExpired(string token)
        {
            // Any exception here counts as expired rather than propagating, including an empty
            // token, bad base64, or an exp that is missing or unparsable.
            try
            {
                var expiry = GetExpiryUtcDateTimeFromToken(token);
                // The two-minute margin means a token with 90 seconds left already reports true.
                return expiry < DateTime.UtcNow.AddMinutes(2);
            }
            catch
            {
              return true;
            }
        }
    }
}
