/*
 * Adds the group name id and text to the entity base, and ToString shows just that name.
 */
using System;

namespace Torrimex.Client.Model.Dto.SkuGroups
{
    public class SkuGroupSummaryDto : EntityDtoBase
    {
        public Guid SkuGroupNameId { get; set; }
        public string SkuGroupName { get; set; }

        public override string ToString()
        {
            return SkuGroupName;
        }
    }
}
