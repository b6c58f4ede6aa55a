/*
 * Declares a message type that carries no data; only its type identifies it.
 */
namespace Torrimex.Print.PrinterApi.Messenger.Messages
{
    public class OrderItemCreatedMessage : XMessage
    {
        public OrderItemCreatedMessage()
        {
        }
    }
}
