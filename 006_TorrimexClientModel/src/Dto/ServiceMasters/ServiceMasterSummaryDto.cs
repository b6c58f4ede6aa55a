/*
 * Flat service master row on EntityDtoBase, in which each linked service type, item and SKU
 * appears as its id beside display text such as names and numbers. The item and SKU ids are
 * nullable; the service type id is not.
 */
using System;

namespace Torrimex.Client.Model.Dto.ServiceMasters
{
    public class ServiceMasterSummaryDto : EntityDtoBase
    {
        public string ServiceCode { get; set; }

        public string Description { get; set; }

        public Guid ServiceTypeId { get; set; }

        public string ServiceTypeName { get; set; }

        public Guid? ItemId { get; set; }

        public string ItemName { get; set; }

        public string AssetNo { get; set; }

        public Guid? SkuId { get; set; }

        public string SkuName { get; set; }

        public string SkuNumber { get; set; }

        public string SkuBarcodeNumber { get; set; }
    }
}
