/*
 * Holds one extended property on an order SKU line: its ids, name, text value, an optional
 * comparison operator and a data type. Both enums go through TolerantStringEnumConverter.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using System;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class OrderSkuExtendedPropertyDto
    {
        public Guid Id { get; set; }
        public Guid ExtendedPropertyId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public OrderSkuExtendedPropertyComparatorType? Operator { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateDataTypes DataType { get; set; }
    }
}
