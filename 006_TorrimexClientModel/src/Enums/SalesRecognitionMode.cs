namespace Torrimex.Client.Model.Enums
{
    /// <summary>
    /// Defines whether outbound orders or transfers to sold places are used to calculate items moved to sold out
    /// </summary>
    public enum SalesRecognitionMode
    {
        /// <summary>
        /// ItemStates that move to sold places are due to fulfilled Outbound Orders
        /// </summary>
        OutboundOrders = 0,
        /// <summary>
        /// ItemStates that move to sold places are due to transfers to sold places (non-fulfilled outbound orders)
        /// </summary>
        TransferToSoldPlace = 1,
        /// <summary>
        /// Both of the above methods are used
        /// </summary>
        Both = 2,
    }
}
