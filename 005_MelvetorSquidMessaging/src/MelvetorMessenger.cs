/*
 * Exposes one shared messenger through Default; the send and registration extension methods shown
 * here all route their calls through that instance.
 */
using Melvetor.Squid.Lite;
using Melvetor.Squid.Lite.Collections;
using Melvetor.Squid.Messaging.Messages;
using Melvetor.Squid.Messaging.Registration;

namespace Melvetor.Squid.Messaging
{
    public class MelvetorMessenger : ActionRegistrationManagerBase<MelvetorMessage>
    {
        public static MelvetorMessenger Default { get; private set; }
        static MelvetorMessenger()
        {
            // Runs once before Default is first read, so callers of Default never see null.
            MelvetorMessenger.Default = new MelvetorMessenger();
        }
    }
}
