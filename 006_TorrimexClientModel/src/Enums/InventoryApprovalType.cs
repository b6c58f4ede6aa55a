namespace Torrimex.Client.Model.Enums;

/// <summary>
/// Corresponds to the inventory log parameter, Approval.  
/// Determines whether Portal Server approves inventory resolution automatically or requires manual approval from UI.
/// </summary>
public enum InventoryApprovalType
{
    /// <summary>
    /// Auto is 0, so an unset approval type means automatic approval.
    /// </summary>
    Auto,
    Manual
}
