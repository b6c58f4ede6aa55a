/*
 * Requests an update of one product family's SKUs with a patch, optionally skipping blocked SKUs.
 */
using System;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class UpdateProductFamilySkusDto
    {
        public Guid ProductFamilyId { get; set; }
        public bool SkipBlockedSkus { get; set; }
        public ProductFamilySkuPatchDto Patch { get; set; }
    }
}
