/*
 * Request to set an item's quantity by ItemId or tag. Quantity is a non-nullable decimal, so an
 * unset value stays zero.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Items
{
    public class UpdateItemQuantityDto
    {
        public Guid? ItemId { get; set; }
        public string TagNumber { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType TagType { get; set; }
        public decimal Quantity { get; set; }
    }
}
