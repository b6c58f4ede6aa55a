namespace Melvetor.Squid.Messaging.Messages
{
    public abstract class MelvetorMessage
    {
    }

    public static class MelvetorMessageExtension
    {
        /// <summary>
        /// The type argument is fixed to the MelvetorMessage base class, not the message's runtime
        /// type.
        /// </summary>
        public static void SendAsync(this MelvetorMessage message)
        {
            MelvetorMessenger.Default.SendAsync<MelvetorMessage>(message);
        }

        public static void Send(this MelvetorMessage message)
        {
            MelvetorMessenger.Default.Send(message);
        }
    }
}
