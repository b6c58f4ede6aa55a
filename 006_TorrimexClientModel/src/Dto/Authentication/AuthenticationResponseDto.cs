/*
 * Login outcome with a token pair, messages, permission levels and an optional organisation id.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Authentication
{
    public class AuthenticationResponseDto
    {
        public bool Success { get; set; }
        public TokenGroup TokenGroup { get; set; }
        public IList<string> Messages { get; set; }
        public Dictionary<string, int> Permissions { get; set; } //Dictionary of permissionName and group level
        public Guid? OrganisationId { get; set; }

        /// <summary>
        /// Chains to the parameterless constructor first, so the collections and TokenGroup exist
        /// before OrganisationId is set.
        /// </summary>
        public AuthenticationResponseDto(Guid? organisationId) : this()
        {
            OrganisationId = organisationId;
        }

        public AuthenticationResponseDto()
        {
            Messages = new List<string>();
            // TokenGroup starts with Token and Refresh both null.
            TokenGroup = new TokenGroup();
            Permissions = new Dictionary<string, int>();
        }
    }

    public class TokenGroup
    {
        public string Token { get; set; }
        public string Refresh { get; set; }
    }
}
