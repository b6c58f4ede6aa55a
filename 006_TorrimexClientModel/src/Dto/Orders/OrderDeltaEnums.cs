namespace Torrimex.Client.Model.Dto.Orders
{
    /// <summary>
    /// How a manual fulfilment moves the order: by allocating or by receiving its tags.
    /// </summary>
    public enum ManualOrderFulfillmentType
    {
        Allocate,
        Receive
    }

    /// <summary>
    /// What a manual fulfilment does with one tag.
    /// </summary>
    public enum ManualOrderFulfillmentTagProcessingType
    {
        Add,
        Remove
    }

    /// <summary>
    /// Which count of an order SKU line a transaction changed.
    /// </summary>
    public enum OrderCountDimension
    {
        Required,
        Allocated,
        Received
    }

    /// <summary>
    /// How a transaction changed one unique item of an order.
    /// </summary>
    public enum OrderUniqueItemDeltaType
    {
        Added,
        Removed,
        Allocated,
        Deallocated,
        Received
    }
}
