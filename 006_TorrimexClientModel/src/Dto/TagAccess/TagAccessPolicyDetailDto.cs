/*
 * Policy detail that adds its passwords as a list, which starts empty rather than null on
 * construction.
 */
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.TagAccess
{
    public class TagAccessPolicyDetailDto : TagAccessPolicySummaryDto
    {
        public List<TagAccessPasswordDto> AccessPasswords { get; set; } = new List<TagAccessPasswordDto>();
    }
}
