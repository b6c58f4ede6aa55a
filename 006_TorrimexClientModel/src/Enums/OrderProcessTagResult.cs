namespace Torrimex.Client.Model.Enums;

/// <summary>
/// The sign splits outcomes. Values 0 to 5 mean the tag was added, resolved or already present, and
/// -1 to -7 mean it was blocked or failed.
/// </summary>
public enum OrderProcessTagResult
{
    /// <summary>
    /// An sku with a 'placeholder' item (empty item list) has been resolved to an order
    /// </summary>
    SkuResolved = 5,
    /// <summary>
    /// An item has been resolved to an order
    /// </summary>
    ItemResolved = 4,
    /// <summary>
    /// Item is already in defined order
    /// </summary>
    AlreadyInOrder = 3,
    /// <summary>
    /// Item is already in snapshot
    /// </summary>
    AlreadyInSnapshot = 2,
    /// <summary>
    /// Item has been added into order as item
    /// </summary>
    SuccessItem = 1,
    /// <summary>
    /// Item has been added into order as sku
    /// </summary>
    SuccessSku = 0,
    /// <summary>
    /// Item is in a blocked place (not in whitelist)
    /// </summary>
    Blocked_NotInWhitelist = -1,
    /// <summary>
    /// Item is in a blocked place (in blacklist)
    /// </summary>
    Blocked_InBlacklist = -2,
    /// <summary>
    /// Item is part of sku that goes over order max quantity (sku count has already reached max count)
    /// </summary>
    Blocked_OrderQtyConstraint = -3,
    /// <summary>
    /// Item is part of sku that goes over order sku line constraints (too many of that sku in the order)
    /// </summary>
    Blocked_SkuLineConstraint = -4,
    /// <summary>
    /// Item is in Order with logs not allowed (includes adding)
    /// </summary>
    IncorrectOrderState = -5,
    /// <summary>
    /// Tag is not found on database (returned by RFID Server)
    /// </summary>
    UnknownTag = -6,
    /// <summary>
    /// The most negative value, reported when the request could not complete over the network.
    /// </summary>
    NetworkError = -7,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    TagAlreadyReceived = 6,
    TagAlreadyInSnapshot = 7,
    Blocked_IncorrectOrderState = -8,
    FailedToFindSkuMatch = -9
}
