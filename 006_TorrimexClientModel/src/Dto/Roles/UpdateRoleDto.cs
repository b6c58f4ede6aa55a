/*
 * Request body for editing a role, built empty or from a RoleDetailDto, with AddClaim and
 * RemoveClaim keeping the Claims list free of repeated module and permission pairs.
 */
using Torrimex.Client.Model.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Dto.Roles
{
    public class UpdateRoleDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Guid PasswordPolicyId { get; set; }

        public IList<ClaimDto> Claims { get; set; }

        public UpdateRoleDto()
        {
            Claims = new List<ClaimDto>();
        }

        /// <summary>
        /// Claims is taken by reference, not copied, so AddClaim and RemoveClaim also change the
        /// list held by the source detail; a null dto throws NullReferenceException.
        /// </summary>
        public UpdateRoleDto(RoleDetailDto dto)
        {
            Id = dto.Id;
            Name = dto.Name;
            Description = dto.Description;
            PasswordPolicyId = dto.PasswordPolicyId;
            Claims = dto.Claims;
        }

        public void AddClaim(NavigatorModule module, int permission)
        {
            // A claim matches only when both module and permission are equal, and claims with a
            // null ModuleName never match; for example, with (X,1) present, AddClaim(X,1) does
            // nothing and AddClaim(X,2) appends a new claim.
            var existing = Claims
                .Where(c => c.ModuleName == module && c.Permission == permission)
                .FirstOrDefault();

            if (existing == null)
            {
                Claims.Add(new ClaimDto
                {
                    ModuleName = module,
                    Permission = permission
                });
            }
        }

        public void RemoveClaim(NavigatorModule module, int permission)
        {
            var existing = Claims
                .Where(c => c.ModuleName == module && c.Permission == permission)
                .FirstOrDefault();

            // Removes the first match only, and no match is a no-op; List.Remove finds it by
            // reference because ClaimDto has no Equals override, so the exact matched instance is
            // the one removed.
            if (existing != null)
            {
                Claims.Remove(existing);
            }
        }
    }
}
