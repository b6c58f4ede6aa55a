/*
 * Order record for integration messages: customer, source and destination places, delivery person,
 * type, state and status, plus per-item lines and per-sku lines.
 */
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class OrderIntegrationDto
    {
        #region Properties

        public Guid Id { get; set; }
        public string CustomerOrderNumber { get; set; }
        public string Comments { get; set; }
        public PlaceIntegrationDto ToPlace { get; set; }
        public PlaceIntegrationDto FromPlace { get; set; }
        public CustomerIntegrationDto Customer { get; set; }
        /// <summary>
        /// OrderType, OrderState and OrderStatus each travel as their enum member name through
        /// StringEnumConverter.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public OrderType OrderType { get; set; }
        public PersonIntegrationDto DeliverToPerson { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public OrderStateType OrderState { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public OrderStatus OrderStatus { get; set; }
        public DateTimeOffset? CompletedOn { get; set; }
        /// <summary>
        /// UniqueItems holds per-item lines with allocation and receipt flags; Skus holds per-sku
        /// lines with required, allocated and received counts.
        /// </summary>
        public IList<OrderIntegrationItemDto> UniqueItems { get; set; }
        public IList<OrderIntegrationSkuDto> Skus { get; set; }

        /// <summary>
        /// Both line lists start empty, so a new order serializes them as empty arrays instead of
        /// null.
        /// </summary>
        public OrderIntegrationDto()
        {
            UniqueItems = new List<OrderIntegrationItemDto>();
            Skus = new List<OrderIntegrationSkuDto>();
        }

        #endregion
    }
}
