/*
 * Request to create a user group with a name, type text and member user ids; Users is null until
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.UserGroups
{
    public class AddUserGroupDto
    {
        public string Name { get; set; }
        public string UserGroupType { get; set; }
        public IList<Guid> Users { get; set; }
    }
}
