namespace Melvetor.Squid.Hardware.Messages
{
    using Melvetor.Squid.Messaging.Messages;

    /// <summary>
    /// Asks UHF readers that are not operating to start.
    /// </summary>
    public class StartUhfReadingMessage : MelvetorMessage
    {
    }
}
