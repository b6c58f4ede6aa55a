using Torrimex.Client.Model.Dto.Orders;

namespace Torrimex.Print.Wpf.Messages
{
    /// <summary>
    /// Asks for the order print wizard of an order.
    /// </summary>
    public class PrintOrderRequestMessage
    {
        public PrintOrderRequestMessage(OrderSummaryDto order)
        {
            Order = order;
        }

        /// <summary>
        /// The order to print.
        /// </summary>
        public OrderSummaryDto Order { get; }
    }
}
