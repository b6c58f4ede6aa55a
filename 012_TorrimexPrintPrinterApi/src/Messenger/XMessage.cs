using Melvetor.Squid.Messaging.Messages;

namespace Torrimex.Print.PrinterApi.Messenger
{
    /// <summary>
    /// A message base class that all messages must inherit from.
    /// </summary>
    public class XMessage : MelvetorMessage
    {
        /// <summary>
        /// Public constructor for use in derived classes
        /// </summary>
        public XMessage()
        {
        }
    }
}
