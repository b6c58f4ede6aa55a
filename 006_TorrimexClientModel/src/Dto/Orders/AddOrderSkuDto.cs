/*
 * Describes one SKU line for an order being added: which SKU, how many, its pick and pack
 * positions, optional price, cost and discount snapshots, and extended properties. The constraint
 * action goes through TolerantStringEnumConverter in JSON.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class AddOrderSkuDto
    {
        public AddOrderSkuDto()
        {
            // The list starts empty rather than null. The two-argument constructor chains here, so
            // it gets the same empty list.
            ExtendedProperties = new List<OrderSkuExtendedPropertyDto>();
        }

        public AddOrderSkuDto(Guid skuId, double requiredCount) : this()
        {
            SkuId = skuId;
            RequiredCount = requiredCount;
        }

        public Guid SkuId { get; set; }
        public double RequiredCount { get; set; }
        public int PickSequence { get; set; }
        public int PackSequence { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderQtyActionType? OrderQtyConstraintAction { get; set; }
        public string Notes { get; set; }
        public List<OrderSkuExtendedPropertyDto> ExtendedProperties { get; set; }
        public decimal? UnitPriceSnapshot { get; set; }
        public decimal? UnitCostSnapshot { get; set; }
        public decimal? LineDiscount { get; set; }
    }
}
