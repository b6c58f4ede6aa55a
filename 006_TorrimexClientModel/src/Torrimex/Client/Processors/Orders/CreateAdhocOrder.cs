using Torrimex.Client.Model;
using Torrimex.Client.Model.Internal;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Enums;
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace Torrimex.Client.Processors.Orders
{
    /// <summary>
    /// Ad hoc order request that maps one to one onto an OrderDetailDto; nullable flags stay unset
    /// until mapped.
    /// </summary>
    public class CreateAdhocOrder
    {
        /// <summary>
        /// Every new instance gets a fresh Id, so a deserialised order keeps its Id only when the
        /// payload supplies one.
        /// </summary>
        public CreateAdhocOrder()
        {
            Id = Guid.NewGuid();
        }
        /// <summary>
        /// The client-generated Id of this order
        /// Required
        /// </summary>
        public Guid Id { get; set; }

        public OrderType OrderType { get; set; }

        /// <summary>
        /// Sent on as CustomerOrderNumber in the detail record.
        /// </summary>
        public string OrderNumber { get; set; }
        public Guid? ToPlaceId { get; set; }
        public string ToPlaceName { get; set; }
        public int? ToPlaceLeftBower { get; set; }
        public int? ToPlaceRightBower { get; set; }

        public Guid? FromPlaceId { get; set; }
        public string FromPlaceName { get; set; }
        public int? FromPlaceLeftBower { get; set; }
        public int? FromPlaceRightBower { get; set; }

        public Guid? CustomerId { get; set; }
        /// <summary>
        /// Not carried into the detail record; only CustomerId is mapped.
        /// </summary>
        public string CustomerName { get; set; }
        /// <summary>
        /// This order is to be delivered to this person
        /// </summary>
        public Guid? DeliverToPersonId { get; set; }
        /// <summary>
        /// This order is to be delivered to this person
        /// </summary>
        public string DeliverToPersonName { get; set; }

        public OrderStateType OrderState { get; set; }

        /// <summary>
        /// Whether or not there's a constraint on what items can be included in the order from "FromPlaces"
        /// </summary>
        public bool? EnableOrderFromPlaceConstraint { get; set; }
        /// <summary>
        /// The action to take when a scanned item is colocated with an item in the order.
        /// "Error", "Allow", "Ignore", "Attach", "Detach", "NotAvailable"
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderFromPlaceActionType? OrderFromPlaceAction { get; set; }

        /// <summary>
        /// The action to take when the order quantity has been reached.
        /// "RejectScan","PromptForOverride","IgnoreScan","ErrorScan"
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderQtyActionType? OrderQtyConstraintAction { get; set; }
        /// <summary>
        /// A null value here is written as false in the detail record.
        /// </summary>
        public bool? EnableCustomPropertyConstraint { get; set; }

        /// <summary>
        /// When the items are scanned in, should the removed items in the order be automatically marked as received
        /// </summary>
        public bool? AutoReceiptOrder { get; set; }
        /// <summary>
        /// Only shows an error if; "AnyScan","NonOrder"
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderReceiptConstraintType? OrderReceiptConstraint { get; set; }

        /// <summary>
        /// Whether to check if from place children are present in an order
        /// </summary>
        public bool? IncludeOrderFromPlaceChildren { get; set; }

        /// <summary>
        /// Builds the order record. The four nullable flags become false when unset, while the
        /// three action and constraint enums pass through as null, so an unset action stays
        /// distinguishable from a chosen one.
        /// </summary>
        public OrderDetailDto ToDetailDto()
        {
            return new OrderDetailDto
            {
                Id = this.Id,
                CustomerOrderNumber = this.OrderNumber,

                ToPlaceId = this.ToPlaceId,
                ToPlaceName = this.ToPlaceName,
                ToPlaceLeftBower = this.ToPlaceLeftBower,
                ToPlaceRightBower = this.ToPlaceRightBower,
                
                FromPlaceId = this.FromPlaceId,
                FromPlaceName = this.FromPlaceName,
                FromPlaceLeftBower = this.FromPlaceLeftBower,
                FromPlaceRightBower = this.FromPlaceRightBower,
                
                CustomerId = this.CustomerId,
                DeliverToPersonId = this.DeliverToPersonId,
                DeliverToPersonName = this.DeliverToPersonName,
                OrderType = this.OrderType,
                OrderState = this.OrderState,

                EnableCustomPropertyConstraint = this.EnableCustomPropertyConstraint ?? false,
                OrderFromPlaceAction = this.OrderFromPlaceAction,
                OrderQtyConstraintAction = this.OrderQtyConstraintAction,
                EnableOrderFromPlaceConstraint = this.EnableOrderFromPlaceConstraint ?? false,

                AutoReceiptOrder = this.AutoReceiptOrder ?? false,
                OrderReceiptConstraint = this.OrderReceiptConstraint,
                IncludeOrderFromPlaceChildren = this.IncludeOrderFromPlaceChildren ?? false
            };      
        }
    }
}
