/*
 * Role detail that adds the password policy and claims to the summary, with a copy constructor
 * that clones it by reflection, each class level copying the properties it declares itself.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Roles
{
    public class RoleDetailDto : RoleSummaryDto
    {
        public Guid PasswordPolicyId { get; set; }

        public RoleDetailDto()
        {
            Claims = new List<ClaimDto>();
        }

        public RoleDetailDto(RoleDetailDto dto) : base(dto)
        {
            // On null the base constructor has already run and Claims is left null, because the
            // parameterless constructor that creates the list is not called.
            if (dto == null) return;

            Type t = typeof(RoleDetailDto);
            // DeclaredProperties lists PasswordPolicyId and Claims here, while Name and
            // Description are copied by the base constructor; Claims is copied by reference, so
            // both objects share one list.
            IEnumerable<PropertyInfo> properties = t.GetTypeInfo().DeclaredProperties;

            foreach (var p in properties)
            {
                if (p.CanWrite && p.CanRead)
                {
                    var value = p.GetValue(dto);
                    p.SetValue(this, value);
                }
            }
        }

        public IList<ClaimDto> Claims { get; set; }
    }
}
