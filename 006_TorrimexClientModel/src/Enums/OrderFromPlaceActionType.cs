namespace Torrimex.Client.Model.Enums;

/// <summary>
/// ErrorOut is 0, so unless Ignore is set explicitly, an unexpected item or SKU found while
/// resolving a snapshot-created order returns an error.
/// </summary>
public enum OrderFromPlaceActionType
{
    /// <summary>
    /// When an item/sku that isn't allowed by an existing specified order
    /// 
    /// Used when an unexpected item/sku is added to an order that is expecting to be created from tag snapshot, 
    /// where if this behaviour is set and the item matches a whitelisted Place and Order is set to Automatic (creates Order from Snapshot)
    /// then the ProcessTagsService will attempt to add the items based off the predetermined whitelisted places.  However, if that Item
    /// is not part of the whitelisted sku(s) for that place, then an error is returned to the user
    /// </summary>
    ErrorOut,
    /// <summary>
    /// When an item/sku that isn't allowed by an existing specified order is found, system will ignore silently
    /// and continue resolving the order
    /// </summary>
    Ignore
}
