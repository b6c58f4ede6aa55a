/*
 * Names one place by nullable id, code or external reference and holds per-SKU allowed variances
 * for it in a list that starts empty, not null.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Places
{
    public class BulkSetPlaceSkuAllowedVarianceDto
    {
        public Guid? PlaceId { get; set; }

        public string PlaceCode { get; set; }

        public string PlaceExternalRef { get; set; }

        public List<SetSkuAllowedVarianceDto> SkuVariances { get; set; } = new List<SetSkuAllowedVarianceDto>();
    }
}
