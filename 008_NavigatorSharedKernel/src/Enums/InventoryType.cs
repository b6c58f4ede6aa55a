/*
 * Inventory kinds that Json.NET serializes as strings through EnumMember labels, so SkuGroup
 * becomes "SKU Group". The first three labels match those of CycleCountType, and
 * ConsolidatedInventory adds a fourth at 3.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Navigator.SharedKernel.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum InventoryType
    {
        [EnumMember(Value = "Standard")] Standard = 0,
        [EnumMember(Value = "SKU Group")] SkuGroup,
        [EnumMember(Value = "Custom SKU")] CustomSku,
        [EnumMember(Value = "Consolidated Inventory")] ConsolidatedInventory,
    }
}
