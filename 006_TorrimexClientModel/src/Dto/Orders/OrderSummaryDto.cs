/*
 * Describes an order's header for lists: references, type, state and channel, the from and to
 * places with their bower values, customer and recipient names, the key dates, and the same
 * constraint settings as the create request. The copy constructor duplicates another summary
 * through reflection on top of the base copy.
 */
using System;
using System.Reflection;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Orders
{
    /// <summary>
    /// An order's header: its number, type, state, places and constraint settings.
    /// </summary>
    public class OrderSummaryDto : EntityDtoBase
    {
        public OrderSummaryDto()
        {
        }

        /// <summary>
        /// Copies from another summary: the base constructor takes the inherited fields, then the
        /// loop below copies the rest.
        /// </summary>
        public OrderSummaryDto(OrderSummaryDto dto) : base(dto)
        {
            if (dto == null)
                return;

            // Only read-write properties declared on this class are copied, and each value is
            // assigned as is.
            foreach (var property in typeof(OrderSummaryDto).GetTypeInfo().DeclaredProperties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    property.SetValue(this, property.GetValue(dto));
                }
            }
        }

        public string CustomerOrderNumber { get; set; }
        public string ExternalRef { get; set; }
        public string Comments { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderType OrderType { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderStateType OrderState { get; set; }

        /// <summary>
        /// Nullable, so an order may carry no channel.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public Channel? Channel { get; set; }

        public Guid? ToPlaceId { get; set; }
        public string ToPlaceName { get; set; }
        /// <summary>
        /// The place's bower values, nullable together with the optional to place.
        /// </summary>
        public int? ToPlaceLeftBower { get; set; }
        public int? ToPlaceRightBower { get; set; }
        public Guid? FromPlaceId { get; set; }
        public string FromPlaceName { get; set; }
        /// <summary>
        /// The from place's bower values, nullable like the from place itself.
        /// </summary>
        public int? FromPlaceLeftBower { get; set; }
        public int? FromPlaceRightBower { get; set; }
        public Guid? CustomerId { get; set; }
        public string CustomerName { get; set; }
        public Guid? DeliverToPersonId { get; set; }
        public string DeliverToPersonName { get; set; }
        /// <summary>
        /// All four dates are nullable, so an order can exist before it is dated, dispatched or
        /// received.
        /// </summary>
        public DateTimeOffset? DateOrdered { get; set; }
        public DateTimeOffset? ExpectedArrivalDate { get; set; }
        public DateTimeOffset? DispatchedOn { get; set; }
        public DateTimeOffset? ReceivedOn { get; set; }

        /// <summary>
        /// Same constraint fields and converters as AddOrderDto.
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
