namespace Melvetor.Squid.Hardware.Messages
{
    using Melvetor.Squid.Messaging.Messages;

    /// <summary>
    /// Sent when the reading button is pressed: UHF readers toggle between reading and stopped.
    /// </summary>
    public class UhfToggleReadingButtonPressedMessage : MelvetorMessage
    {
    }
}
