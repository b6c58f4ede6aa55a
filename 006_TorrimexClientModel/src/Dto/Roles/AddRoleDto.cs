/*
 * Request body for creating a role, naming its password policy by Guid and starting with an empty
 * Claims list that callers fill with module and permission pairs.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Roles
{
    public class AddRoleDto
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public Guid PasswordPolicyId { get; set; }

        public IList<ClaimDto> Claims { get; set; }

        public AddRoleDto()
        {
            Claims = new List<ClaimDto>();
        }
    }
}
