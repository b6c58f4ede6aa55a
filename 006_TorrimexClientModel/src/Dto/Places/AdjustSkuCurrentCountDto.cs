/*
 * Carries one integer adjustment for a SKU named by nullable id, external reference, SKU number or
 * barcode, with no place fields.
 */
using System;

namespace Torrimex.Client.Model.Dto.Places
{
    public class AdjustSkuCurrentCountDto
    {
        public Guid? SkuId { get; set; }

        public string ExternalRef { get; set; }

        public string SkuNumber { get; set; }

        public string BarcodeNumber { get; set; }

        public int Adjustment { get; set; }
    }
}
