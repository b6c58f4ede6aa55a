using Melvetor.Squid.Messaging;

namespace Torrimex.Print.PrinterApi.Messenger
{
    /// <summary>
    /// The print app's messenger: the shared Melvetor messenger, so XMessages and other
    /// MelvetorMessages travel on one bus.
    /// </summary>
    public static class XMessenger
    {
        /// <summary>
        /// The shared messenger instance.
        /// </summary>
        public static MelvetorMessenger Default => MelvetorMessenger.Default;
    }
}
