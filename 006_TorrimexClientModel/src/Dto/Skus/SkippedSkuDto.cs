/*
 * Names a SKU by id and name, together with the reason it was skipped.
 */
using System;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class SkippedSkuDto
    {
        public Guid SkuId { get; set; }

        public string SkuName { get; set; }

        public string Reason { get; set; }
    }
}
