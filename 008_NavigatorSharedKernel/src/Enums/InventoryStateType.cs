/*
 * Inventory states that Json.NET writes as strings. EnumMember labels such as "In Progress",
 * "Validation Failed" and "Pending Approval" replace the multiword member names. The numbers run
 * implicitly from Created at 0 to Rejected at 6.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Navigator.SharedKernel.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum InventoryStateType
    {
        [EnumMember(Value = "Created")] Created = 0,
        [EnumMember(Value = "In Progress")] InProgress,
        [EnumMember(Value = "Processing")] Processing,
        [EnumMember(Value = "Complete")] Complete,
        [EnumMember(Value = "Validation Failed")] ValidationFailed,
        [EnumMember(Value = "Pending Approval")] PendingApproval,
        [EnumMember(Value = "Rejected")] Rejected
    }
}
