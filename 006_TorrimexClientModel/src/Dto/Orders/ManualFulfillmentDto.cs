/*
 * Describes a manual fulfillment request for one order: the fulfillment kind and a list of tag
 * numbers, each with its own processing type. Both enums go through TolerantStringEnumConverter in
 * JSON.
 */
using Navigator.SharedKernel.Enums;
using Torrimex.Client.Model.Conversion;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class ManualFulfillmentDto
    {
        public ManualFulfillmentDto()
        {
            // Starts the tag list empty, so tags can be added without a null check.
            FulfillmentTags = new List<ManualFulfillmentTag>();
        }

        public Guid OrderId { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ManualOrderFulfillmentType ManualFulfillmentType { get; set; }
        public IList<ManualFulfillmentTag> FulfillmentTags { get; set; }
    }

    public class ManualFulfillmentTag
    {
        public string TagNumber { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ManualOrderFulfillmentTagProcessingType ManualTagProcessingType { get; set; }
    }
}
