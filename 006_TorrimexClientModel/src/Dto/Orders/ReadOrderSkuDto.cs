/*
 * Extends a sku summary with one order line's data: order sku id, counts with allocated and
 * received item lists, pick and pack sequence, quantity constraint action, notes, extended
 * properties, extra barcodes, and price, cost and discount values. The first two constructors
 * create the four lists empty; the summary constructor then copies SkuSummaryDto's declared
 * properties from the source, and the detail constructor reuses it before taking the source's
 * barcodes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class ReadOrderSkuDto : SkuSummaryDto
    {
        public Guid OrderSkuId { get; set; }
        public double RequiredCount { get; set; }
        public int PickSequence { get; set; }
        public int PackSequence { get; set; }
        [Newtonsoft.Json.JsonConverter(typeof(Conversion.TolerantStringEnumConverter))]
        public OrderQtyActionType? OrderQtyConstraintAction { get; set; }
        public string? Notes { get; set; }
        public IList<OrderSkuItemDto> AllocatedItems { get; set; }
        public double AllocatedCount { get; set; }
        public IList<OrderSkuItemDto> ReceivedItems { get; set; }
        public double ReceivedCount { get; set; }
        public IList<OrderSkuExtendedPropertyDto> ExtendedProperties { get; set; }
        public IList<SkuBarcodeDto> AdditionalBarcodes { get; set; }
        /// <summary>
        /// Unit price captured from SKU.
        /// </summary>
        public decimal? UnitPriceSnapshot { get; set; }
        /// <summary>
        /// Unit cost captured from SKU.
        /// </summary>
        public decimal? UnitCostSnapshot { get; set; }
        /// <summary>
        /// Per-line discount amount.
        /// </summary>
        public decimal? LineDiscount { get; set; }

        public ReadOrderSkuDto()
        {
            // Lists start empty so callers can add to them without a null check.
            AllocatedItems = new List<OrderSkuItemDto>();
            ReceivedItems = new List<OrderSkuItemDto>();
            ExtendedProperties = new List<OrderSkuExtendedPropertyDto>();
            AdditionalBarcodes = new List<SkuBarcodeDto>();
        }

        public ReadOrderSkuDto(SkuSummaryDto dto) : base(dto)
        {
            // The lists are created before the null check, so a null dto still yields empty lists.
            AllocatedItems = new List<OrderSkuItemDto>();
            ReceivedItems = new List<OrderSkuItemDto>();
            ExtendedProperties = new List<OrderSkuExtendedPropertyDto>();
            AdditionalBarcodes = new List<SkuBarcodeDto>();

            if (dto is null) return;

            var skus = typeof(SkuSummaryDto).GetTypeInfo();

            foreach (var property in skus.DeclaredProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);
                    property.SetValue(this, value);
                }
            }
        }

        /// <summary>
        /// The cast selects the SkuSummaryDto overload, so this chains to the constructor above
        /// rather than to itself.
        /// </summary>
        public ReadOrderSkuDto(SkuDetailDto dto) : this((SkuSummaryDto)dto)
        {
            // dto must be non-null here, since its AdditionalBarcodes is read after the chained
            // constructor; a null list on the source replaces the empty one.
            AdditionalBarcodes = dto.AdditionalBarcodes;
        }
    }
}
