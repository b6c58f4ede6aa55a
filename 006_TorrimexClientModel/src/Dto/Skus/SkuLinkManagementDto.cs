/*
 * Carries a request to apply a SkuLinkOperation between a parent SKU and a child SKU, named by
 * their Guid ids.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Skus
{
    public class SkuLinkManagementDto
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SkuLinkOperation Operation { get; set; }
        public Guid ParentSkuId { get; set; }
        public Guid ChildSkuId { get; set; }
    }
}
