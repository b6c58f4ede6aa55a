/*
 * Carries what is needed to create an order: its references and type, the optional places,
 * customer and recipient, dates, the SKU lines and unique items, and a set of constraint settings.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Orders
{
    /// <summary>
    /// Request to create an order with its SKU lines and unique items.
    /// </summary>
    public class AddOrderDto
    {
        /// <summary>
        /// Both line lists start empty, so lines can be added without creating the lists first.
        /// </summary>
        public AddOrderDto()
        {
            OrderSkus = new List<AddOrderSkuDto>();
            OrderUniqueItems = new List<AddOrderUniqueItemDto>();
        }

        public string CustomerOrderNumber { get; set; }
        public string ExternalRef { get; set; }
        public string Comments { get; set; }

        /// <summary>
        /// Not nullable, so an unset OrderType is sent as the enum's default member.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderType OrderType { get; set; }

        public Guid? ToPlaceId { get; set; }
        public Guid? FromPlaceId { get; set; }
        public Guid? CustomerId { get; set; }
        public Guid? DeliverToPersonId { get; set; }
        public Guid? DefaultLabelTemplateId { get; set; }
        public DateTimeOffset? ExpectedArrivalDate { get; set; }
        public DateTimeOffset? DateOrdered { get; set; }
        public IList<AddOrderSkuDto> OrderSkus { get; set; }
        public IList<AddOrderUniqueItemDto> OrderUniqueItems { get; set; }

        /// <summary>
        /// The constraint block is a mix of plain flags and nullable action or receipt types, each
        /// enum going through TolerantStringEnumConverter; a null action type is sent as null
        /// rather than as a default member.
        /// </summary>
        public bool EnableOrderFromPlaceConstraint { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderFromPlaceActionType? OrderFromPlaceAction { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderQtyActionType? OrderQtyConstraintAction { get; set; }
        public bool EnableCustomPropertyConstraint { get; set; }
        public bool AutoReceiptOrder { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderReceiptConstraintType? OrderReceiptConstraint { get; set; }
        public bool IncludeOrderFromPlaceChildren { get; set; }
    }
}
