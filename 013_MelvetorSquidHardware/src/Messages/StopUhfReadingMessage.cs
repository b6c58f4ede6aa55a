namespace Melvetor.Squid.Hardware.Messages
{
    using Melvetor.Squid.Messaging.Messages;

    /// <summary>
    /// Asks operating UHF readers to stop.
    /// </summary>
    public class StopUhfReadingMessage : MelvetorMessage
    {
    }
}
