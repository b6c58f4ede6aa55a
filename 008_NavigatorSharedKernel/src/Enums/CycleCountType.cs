/*
 * Cycle count kinds that Json.NET serializes as strings. EnumMember gives SkuGroup and CustomSku
 * the labels "SKU Group" and "Custom SKU".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Navigator.SharedKernel.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CycleCountType
    {
        [EnumMember(Value = "Standard")] Standard = 0,

        [EnumMember(Value = "SKU Group")] SkuGroup = 1,

        [EnumMember(Value = "Custom SKU")] CustomSku = 2
    }
}
