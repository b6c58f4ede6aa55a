/*
 * Builds the request that updates an order, either empty or from an OrderDetailDto. The
 * parameterless constructor starts both line lists empty; the converting constructor calls it
 * first, converts the source's sku and item lists through ToUpdateOrderSkuDto and
 * ToUpdateOrderItemDto, then copies same-named properties from the source by reflection. Enum
 * settings use TolerantStringEnumConverter in JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class UpdateOrderDto
    {
        public Guid Id { get; set; }
        public string? ExternalRef { get; set; }
        public string? CustomerOrderNumber { get; set; }
        public string? Comments { get; set; }
        public Guid? FromPlaceId { get; set; }
        public Guid? ToPlaceId { get; set; }
        public Guid? CustomerId { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderType OrderType { get; set; }
        public Guid? DeliverToPersonId { get; set; }
        public IList<UpdateOrderSkuDto> OrderSkus { get; set; }
        public IList<UpdateOrderUniqueItemDto> OrderUniqueItems { get; set; }
        public bool EnableOrderFromPlaceConstraint { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderFromPlaceActionType? OrderFromPlaceAction { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderQtyActionType? OrderQtyConstraintAction { get; set; }
        public bool EnableCustomPropertyConstraint { get; set; }
        public bool AutoReceiptOrder { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderReceiptConstraintType OrderReceiptConstraint { get; set; }
        public bool IncludeOrderFromPlaceChildren { get; set; }
        public Guid? DefaultLabelTemplateId { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public Channel? Channel { get; set; }
        public DateTimeOffset? ExpectedArrivalDate { get; set; }
        public DateTimeOffset? DateOrdered { get; set; }

        public UpdateOrderDto()
        {
            OrderSkus = new List<UpdateOrderSkuDto>();
            OrderUniqueItems = new List<UpdateOrderUniqueItemDto>();
        }

        public UpdateOrderDto(OrderDetailDto dto) : this()
        {
            // A null dto returns right after this(), leaving empty lists and default values.
            if (dto == null) return;

            // If the source list is null the null-conditional yields null, so OrderSkus becomes
            // null rather than staying empty; the same holds for OrderUniqueItems.
            OrderSkus = dto.OrderSkuList?.Select(s => s.ToUpdateOrderSkuDto()).ToList();

            OrderUniqueItems = dto.OrderItemList?.Select(i => i.ToUpdateOrderItemDto()).ToList();

            //conversion between orderDto and update order dto
            var orderDtoPropertiesAll = typeof(OrderDetailDto).GetAllDeclaredProperties();
            var properties = typeof(UpdateOrderDto).GetTypeInfo().DeclaredProperties;
            // Names match case-sensitively, and the first same-named source property wins. Any
            // property here, OrderSkus and OrderUniqueItems included, is overwritten when the
            // source has one of that name, so this loop takes precedence over the list conversions
            // above; a property with no match keeps its current value. SetValue throws if the
            // source value cannot be assigned to the target type.
            foreach (var property in properties)
            {
                var name = property.Name;
                var orderProperty = orderDtoPropertiesAll.FirstOrDefault(p => p.Name == name);
                //if property exists, set it on the update order dto
                if (orderProperty != null)
                {
                    var value = orderProperty.GetValue(dto);
                    property.SetValue(this, value);
                }
            }
        }
    }
}
