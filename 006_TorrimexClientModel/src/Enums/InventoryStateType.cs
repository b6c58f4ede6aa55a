using Torrimex.Client.Model.Conversion;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Enums;

/// <summary>
/// The EnumMember values are the JSON text, including spaced forms such as "In Progress" and
/// "Pending Approval". The explicit numbers 0 to 6 keep each state fixed, and Created as 0 is the
/// default state.
/// </summary>
[JsonConverter(typeof(TolerantStringEnumConverter))]
public enum InventoryStateType
{
    /// <summary>
    /// New invetory has been created
    /// </summary>
    [EnumMember(Value = "Created")]
    Created = 0,

    /// <summary>
    /// Inventory is in progress of being 
    /// </summary>
    [EnumMember(Value = "In Progress")]
    InProgress = 1,

    /// <summary>
    /// The resolving task/function is being performed on the PortalServer
    /// </summary>
    [EnumMember(Value = "Processing")]
    Processing = 2,

    /// <summary>
    /// Finished, snapshots resolved, importing results completed 
    /// </summary>
    [EnumMember(Value = "Complete")]
    Complete = 3,

    /// <summary>
    /// Validation has failed, snapshot contents do not pass Inventory Compare Rules
    /// </summary>
    [EnumMember(Value = "Validation Failed")]
    ValidationFailed = 4,

    /// <summary>
    /// Inventory is currently pending approval by whitelisted User
    /// </summary>
    [EnumMember(Value = "Pending Approval")]
    PendingApproval = 5,

    /// <summary>
    /// Inventory has been rejected by whitelisted user after manual approval process
    /// </summary>
    [EnumMember(Value = "Rejected")]
    Rejected = 6,
}
