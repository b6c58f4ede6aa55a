/*
 * Reports which SKU ids a product family update changed and which SKUs it skipped.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class UpdateProductFamilySkusResultDto
    {
        public IList<Guid> UpdatedSkuIds { get; set; }
        public IList<SkippedSkuDto> SkippedSkus { get; set; }
    }
}
