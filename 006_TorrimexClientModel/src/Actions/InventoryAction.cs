namespace Torrimex.Client.Model.Actions;
/// <summary>
/// The implicit values 0 to 3 follow declaration order, so reordering changes them.
/// </summary>
public enum InventoryAction
{
    /// <summary>
    /// Creates a new inventory
    /// </summary>
    Create,

    /// <summary>
    /// Adds snapshot to inventory
    /// </summary>
    AddSnapshot,

    /// <summary>
    /// Resolves a inventory
    /// </summary>
    Resolve,

    /// <summary>
    /// Completes a inventory
    /// </summary>
    Complete
}
