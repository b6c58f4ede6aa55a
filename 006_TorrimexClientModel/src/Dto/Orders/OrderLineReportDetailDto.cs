/*
 * Flattens one order line for reporting: line type, sku and item details, required, allocated and
 * received counts and line notes, beside order-level data such as customer order number, from and
 * to places with name, code and GLN, customer contact details, deliver-to person, order type and
 * state, and completion time.
 */
using System;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class OrderLineReportDetailDto
    {
        /// <summary>
        /// OrderLineType is serialized by TolerantStringEnumConverter, while OrderType and
        /// OrderState below are plain strings.
        /// </summary>
        [JsonConverter(typeof(Conversion.TolerantStringEnumConverter))]
        public OrderLineType OrderLineType { get; set; }
        public SkuDetailDto Sku { get; set; }
        public ItemDetailDto Item { get; set; }
        /// <summary>
        /// The counts are doubles, so fractional quantities can be held.
        /// </summary>
        public double RequiredCount { get; set; }
        public double AllocatedCount { get; set; }
        public double ReceivedCount { get; set; }
        public string OrderLineNotes { get; set; }
        public Guid Id { get; set; }
        public string CustomerOrderNumber { get; set; }
        public string Comments { get; set; }
        public Guid? ToPlaceId { get; set; }
        public string ToPlaceName { get; set; }
        public string ToPlaceCode { get; set; }
        public string ToPlaceGln { get; set; }
        public Guid? FromPlaceId { get; set; }
        public string FromPlaceName { get; set; }
        public string FromPlaceCode { get; set; }
        public string FromPlaceGln { get; set; }
        public Guid? CustomerId { get; set; }
        public string CustomerCompany { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerContactName { get; set; }
        public string CustomerContactNumber { get; set; }
        public string OrderType { get; set; }
        public Guid? DeliverToPersonId { get; set; }
        public string DeliverToPersonName { get; set; }
        public string OrderState { get; set; }
        public DateTimeOffset? CompletedOn { get; set; }
    }
}
