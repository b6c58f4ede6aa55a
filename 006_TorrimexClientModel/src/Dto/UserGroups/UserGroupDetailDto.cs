/*
 * Group summary extended with its member users; the list starts empty rather than null.
 */
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Users;

namespace Torrimex.Client.Model.Dto.UserGroups
{
    public class UserGroupDetailDto : UserGroupSummaryDto
    {
        public IList<UserSummaryDto> Users { get; set; } = new List<UserSummaryDto>();
    }
}
