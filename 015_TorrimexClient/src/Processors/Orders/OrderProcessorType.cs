namespace Torrimex.Client.Processors.Orders
{
    /// <summary>
    /// SkuAndItem is 0, so it is the value of an unset field.
    /// </summary>
    public enum OrderProcessorType
    {
        SkuAndItem,
        SkuOnly,
        ItemOnly,
        /// <summary>
        /// The name the processors use for sku and item lines together.
        /// </summary>
        Mixed = SkuAndItem
    }
}
