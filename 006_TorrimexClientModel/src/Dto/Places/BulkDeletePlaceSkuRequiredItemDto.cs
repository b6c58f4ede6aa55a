/*
 * Names one place by nullable id, code or external reference and lists SKU records to delete
 * there. Each SkuRequiredItemDto names a SKU by nullable id, external reference, number or
 * barcode. The list starts empty, never null.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Places
{
    public class BulkDeletePlaceSkuRequiredItemDto
    {
        public Guid? PlaceId { get; set; }

        public string PlaceCode { get; set; }

        public string PlaceExternalRef { get; set; }

        public List<SkuRequiredItemDto> SkuRecords { get; set; } = new List<SkuRequiredItemDto>();
    }

    public class SkuRequiredItemDto
    {
        public Guid? SkuId { get; set; }

        public string ExternalRef { get; set; }

        public string SkuNumber { get; set; }

        public string BarcodeNumber { get; set; }
    }
}
