/*
 * Extends the service record summary with one item's name, tag and asset numbers and its SKU
 * identifiers, so each row pairs a record with that item's details.
 */
using System;

namespace Torrimex.Client.Model.Dto.ServiceRecords
{
    public class ItemServiceRecordSummaryDto : ServiceRecordSummaryDto
    {
        public Guid ItemId { get; set; }
        public string ItemName { get; set; }
        public string ItemTagNumber { get; set; }
        public string ItemAssetNumber { get; set; }
        public string SkuName { get; set; }
        public string SkuNumber { get; set; }
        public string SkuBarcodeNumber { get; set; }
        public string SkuItemCode { get; set; }
    }
}
