/*
 * Adds to an order summary the default label template, the customer, and lists of SKU lines, items
 * and errors.
 */
using Torrimex.Client.Model.Dto.Customers;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class OrderDetailDto : OrderSummaryDto
    {
        public OrderDetailDto() {
            // Only the parameterless constructor creates these three lists. The copy constructor
            // takes them from its source instead.
            this.OrderSkuList = new List<ReadOrderSkuDto>();
            this.OrderItemList = new List<ReadOrderItemDto>();
            this.OrderErrors = new List<ReadOrderErrorDto>();
        }

        public OrderDetailDto(OrderDetailDto dto) : base(dto)
        {
            // This constructor does not chain to the parameterless one, so with a null dto the
            // three lists stay null.
            if (dto == null)
                return;

            // Copies only the properties declared on OrderDetailDto; the summary fields come
            // through base(dto). The list references are assigned as they are, so the copy and its
            // source share the same list objects.
            var properties = typeof(OrderDetailDto).GetTypeInfo().DeclaredProperties;

            foreach (var property in properties)
            {
                if (property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(dto);

                    property.SetValue(this, value);
                }
            }
        }

        public Guid? DefaultLabelTemplateId { get; set; }
        public string DefaultLabelTemplateName { get; set; }
        public CustomerSummaryDto Customer { get; set; }
        public IList<ReadOrderSkuDto> OrderSkuList { get; set; }
        public IList<ReadOrderItemDto> OrderItemList { get; set; }
        public IList<ReadOrderErrorDto> OrderErrors { get; set; }
    }
}
