/*
 * Quantity and total cost of items in one item state at one place. Both are decimals, so
 * fractional quantities fit.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class StateCountDto
    {

        public Guid PlaceId { get; set; }

        public string PlaceName { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ItemStateType State { get; set; }

        public decimal Quantity { get; set; }
        public decimal TotalCost { get; set; }

    }
}
