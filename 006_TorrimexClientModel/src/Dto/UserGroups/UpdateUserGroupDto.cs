/*
 * Group update request: the create fields plus the Id of the group being changed.
 */
using System;

namespace Torrimex.Client.Model.Dto.UserGroups
{
    public class UpdateUserGroupDto : AddUserGroupDto
    {
        public Guid Id { get; set; }
    }
}
