/*
 * Extends a SKU group summary with the SKUs and places it lists; both lists stay null until
 * assigned.
 */
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Skus;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.SkuGroups
{
    public class SkuGroupDetailDto : SkuGroupSummaryDto
    {
        public IList<SkuSummaryDto> Skus { get; set; }
        public IList<PlaceSummaryDto> Places { get; set; }
    }
}
