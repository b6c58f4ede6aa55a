/*
 * Role name and description on top of EntityDtoBase, with a reflection copy constructor that
 * copies the properties declared on this class and leaves the inherited ones to the base(dto)
 * call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Roles
{
    public class RoleSummaryDto : EntityDtoBase
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public RoleSummaryDto(RoleSummaryDto dto) : base(dto)
        {
            if (dto == null) return;

            Type t = typeof(RoleSummaryDto);
            // Only properties that are both readable and writable are copied; for this class that
            // means Name and Description, both strings.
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

        /// <summary>
        /// Keeps a parameterless constructor available, which declaring the copy constructor would
        /// otherwise remove.
        /// </summary>
        public RoleSummaryDto()
        {
        }
    }
}
