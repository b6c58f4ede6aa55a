/*
 * Read view of a tag access policy: its nullable scope, the optional SKU with its name, number and
 * barcode, the two lock flags, and the currently active access and kill passwords.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.TagAccess
{
    public class TagAccessPolicySummaryDto : EntityDtoBase
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagAccessPolicyScope? PolicyScope { get; set; }

        public Guid? SkuId { get; set; }
        public string SkuName { get; set; }
        public string SkuNumber { get; set; }
        public string SkuBarcode { get; set; }

        public bool LockEpcMemory { get; set; }

        public bool LockUserMemory { get; set; }

        public string ActiveAccessPassword { get; set; }

        public string ActiveKillPassword { get; set; }
    }
}
