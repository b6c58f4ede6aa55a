namespace Torrimex.Client.EventArgs
{
    /// <summary>
    /// Defines the action that was performed on an order line
    /// </summary>
    public enum OrderLineAction
    {
        /// <summary>
        /// Value 0, which is also the default value of this enum.
        /// </summary>
        Created,
        Updated,
        Removed
    }
}
