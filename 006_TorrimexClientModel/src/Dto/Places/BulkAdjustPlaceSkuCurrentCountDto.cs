/*
 * Names one place by nullable id, code or external reference and holds per-SKU count adjustments
 * for it in a list that starts empty, not null.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Places
{
    public class BulkAdjustPlaceSkuCurrentCountDto
    {
        public Guid? PlaceId { get; set; }

        public string PlaceCode { get; set; }

        public string PlaceExternalRef { get; set; }

        public List<AdjustSkuCurrentCountDto> SkuAdjustments { get; set; } = new List<AdjustSkuCurrentCountDto>();
    }
}
