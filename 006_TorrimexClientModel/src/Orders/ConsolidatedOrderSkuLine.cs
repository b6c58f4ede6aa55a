/*
 * Consolidated SKU line: a SkuSummaryDto extended with allocated and received item lists, running
 * counts, barcodes, extended properties, the per-order sku lines it merges, and any errors. One
 * constructor builds it from a SKU detail and keys it by that SKU's id. The other builds it from
 * an order's sku line under an id the caller chooses. Both copy the inherited fields from the DTO
 * and then take fresh lists of its collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Orders
{
    public class ConsolidatedOrderSkuLine : SkuSummaryDto
    {
        /// <summary>
        /// OrderValidationResult.AddError takes this string to tie a validation error back to its
        /// line.
        /// </summary>
        public string ConsolidatedLineId { get; set; }
        public List<OrderSkuItemDto> AllocatedItems { get; set; } = new List<OrderSkuItemDto>();
        public List<OrderSkuItemDto> ReceivedItems { get; set; } = new List<OrderSkuItemDto>();
        public List<SkuBarcodeDto> AdditionalBarcodes { get; set; } = new List<SkuBarcodeDto>();
        public List<OrderSkuExtendedPropertyDto> ExtendedProperties { get; set; } = new List<OrderSkuExtendedPropertyDto>();
        public double RequiredCount { get; set; }
        public double AllocatedCount { get; set; }
        public double ReceivedCount { get; set; }
        public bool IsAdHoc { get; set; } = false;
        public Guid? AdHocOrderId { get; set; } = null;

        public OrderSkuLineError Error { get; set; }
        public List<OrderAndSkuLine> InternalSkuLines { get; set; } = new List<OrderAndSkuLine>();
        public OrderQtyActionType? OrderQtyConstraint { get; set; }
        public bool EnableCustomPropertyConstraint { get; set; }
        public List<OrderSkuItemDto> AddTags { get; set; } = new List<OrderSkuItemDto>();
        public List<OrderSkuItemError> ErrorItems { get; set; } = new List<OrderSkuItemError>();

        public ConsolidatedOrderSkuLine() { }

        
        public ConsolidatedOrderSkuLine(SkuDetailDto skuDto, bool isAdhoc = false, Guid? adHocOrderId = null) : this()
        {
            ConsolidatedLineId = skuDto.Id.ToString();
            // Any assignments after this call take precedence over values it copied.
            this.CopyProperties(skuDto);
            IsAdHoc = isAdhoc;
            AdHocOrderId = adHocOrderId;
            // ToList makes a separate list, so later edits to the line's barcodes leave the DTO
            // untouched; AdditionalBarcodes must be non-null or ToList throws.
            AdditionalBarcodes = skuDto.AdditionalBarcodes.ToList();
        }

        public ConsolidatedOrderSkuLine(string consolidatedId, ReadOrderSkuDto skuDto, bool isAdhoc = false, Guid? adHocOrderId = null) : this()
        {
            this.CopyProperties(skuDto);
            ConsolidatedLineId = consolidatedId;
            IsAdHoc = isAdhoc;
            AdHocOrderId = adHocOrderId;
            AdditionalBarcodes = skuDto.AdditionalBarcodes.ToList();
            ExtendedProperties = skuDto.ExtendedProperties.ToList();
        }


        /// <summary>
        /// Changes only the id and leaves IsAdHoc unaffected, just as ClearAdhocStatus leaves
        /// AdHocOrderId set.
        /// </summary>
        public void SetAdhocOrderId(Guid adHocOrderId)
        {
            this.AdHocOrderId = adHocOrderId;
        }

        public void ClearAdhocStatus()
        {
            this.IsAdHoc = false;
        }

    }
}
