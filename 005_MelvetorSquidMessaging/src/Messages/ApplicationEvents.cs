/*
 * Two empty message types that receivers tell apart only by type.
 */
namespace Melvetor.Squid.Messaging.Messages
{
    public class ApplicationResumedMessage : MelvetorMessage
    {
    }

    public class ApplicationPausedMessage : MelvetorMessage
    {
    }
}
