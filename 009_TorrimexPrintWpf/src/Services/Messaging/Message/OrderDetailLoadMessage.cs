using System;

namespace Torrimex.Print.Wpf.Services.Messaging.Message
{
    /// <summary>
    /// Asks for an order's detail to be loaded (print from order and create items).
    /// </summary>
    public class OrderDetailLoadMessage
    {
        /// <summary>
        /// The order's Id.
        /// </summary>
        public Guid OrderId { get; set; }
    }
}
